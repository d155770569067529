/*
 * Line keyed by Id through IEntity<int>, holding LP, planned and unit quantities, UnitPrice,
 * OrderId, DestSiteId and a Product navigation; all its numeric fields are non-nullable.
 */
using System.ComponentModel.DataAnnotations;
using Lorvomex.MF.Reports.Entities.Interface;

namespace Lorvomex.MF.Reports.Entities
{
	public class ProductionOrderTrash : IEntity<int>
	{
		public int Id { get; set; }
		public int LP { get; set; }
		public decimal QTYPlanned { get; set; }
		public decimal UnitQTY { get; set; }
		public decimal UnitPrice { get; set; }
		public virtual ProductionInventoryItem Product { get; set; }
		public int OrderId { get; set; }
		public string ItemUoM { get; set; }
		public int DestSiteId { get; set; }
	}
}
