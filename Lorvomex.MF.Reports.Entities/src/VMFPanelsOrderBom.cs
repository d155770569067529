/*
 * Order Bom line carrying LP, quantities, and ReceiptName, ChildOrderDocNumber, Status and
 * SourceSiteName strings, with an optional ItemID plus Product and an optional OrderOperationID
 * plus ProductionOrderOperation. Unlike ProductionOrderBom, it holds Status as a string and has no
 * QTYReal.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorvomex.MF.Reports.Entities
{
	public class VMFPanelsOrderBom
	{
		public int Id { get; set; }
		public int LP { get; set; }
		public int OrderId { get; set; }
		public int InventoryId { get; set; }
		public string ReceiptName { get; set; }
		public string ChildOrderDocNumber { get; set; }
		public decimal QTYPlanned { get; set; }
		public decimal UnitQTY { get; set; }
		public int? ItemID { get; set; }
		public ProductionInventoryItem Product { get; set; }
		public string ItemUoM { get; set; }
		public string Status { get; set; }
		public string Comments { get; set; }
		public string SourceSiteName { get; set; }
		public int? OrderOperationID { get; set; }
		public ProductionOrderOperation ProductionOrderOperation { get; set; }
	}
}
