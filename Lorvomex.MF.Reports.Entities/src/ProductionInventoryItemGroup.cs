/*
 * Item group with Code and Name, optionally pointing at a default ProductionProductLabel.
 */
namespace Lorvomex.MF.Reports.Entities
{
	public class ProductionInventoryItemGroup
	{
		public int Id { get; set; }
		public ProductionProductLabel DefaultProductLabel { get; set; }
		public string Code { get; set; }
		public string Name { get; set; }
	}
}
