/*
 * Links an operation line to a predecessor line by two required integer ids.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorvomex.MF.Reports.Entities
{
	public class ProductionOrderRelations
	{
		public int Id { get; set; }
		public int PredecesorLineId { get; set; }
		public int OperationLineId { get; set; }
	}
}
