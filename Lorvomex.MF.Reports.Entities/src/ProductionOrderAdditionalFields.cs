/*
 * Stores one order's string Value for an additional field definition, linked by OrderId.
 */
namespace Lorvomex.MF.Reports.Entities
{
	public class ProductionOrderAdditionalFields
	{
		public int Id { get; set; }
		public ProductionAdditionalFields AdditionalField { get; set; }
		public string Value { get; set; }
		public int OrderId { get; set; }
	}
}
