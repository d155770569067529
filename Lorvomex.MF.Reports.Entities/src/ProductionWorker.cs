/*
 * Worker record with Code, report access fields and an optional ERPUserID.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorvomex.MF.Reports.Entities
{
	public class ProductionWorker
	{
		public int ID { get; set; }
		public string Code { get; set; }
		/// <summary>
		/// Name, DepartmentID and ReportPassword have private setters, so code outside this class
		/// can read them but not assign them.
		/// </summary>
		public string Name { get; private set; }
		public int? DepartmentID { get; private set; }
		public bool? ReportActive { get; set; }
		public string ReportPassword { get; private set; }
		public string ReportPasswordEncode { get; set; }
		public int? ERPUserID { get; set; }
	}
}
