/*
 * Stock document type with Code, Name, an IsActive flag, an optional Kind and an optional
 * CorrectionID.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorvomex.MF.Reports.Entities
{
	public class VExtStockDocTypes
	{
		public int Id { get; set; }
		public bool IsActive { get; set; }
		public int? Kind { get; set; }
		public string Code { get; set; }
		public string Name { get; set; }
		public int? CorrectionID { get; set; }
	}
}
