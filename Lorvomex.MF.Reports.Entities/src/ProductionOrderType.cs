/*
 * Order type settings: Code, Description, Prefix and Sufix strings, a SufixYear flag,
 * LadderReservation, an optional department and optional issue, income and trash income type ids.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorvomex.MF.Reports.Entities
{
	public class ProductionOrderType
	{
		public int ID { get; set; }
		public string Code { get; set; }
		public string Prefix { get; set; }
		public string Sufix { get; set; }
		public bool SufixYear { get; set; }
		public string Description { get; set; }
		public int? DepartmentID { get; set; }
		public int? IssueTypeId { get; set; }
		public int? IncomeTypeId { get; set; }
		public int? IncomeTrashTypeId { get; set; }
		public int LadderReservation { get; set; }
    }
}
