/*
 * Pairs a DeliveryId and a document position with a double Quantity; InventoryDocumentId is the
 * only nullable field.
 */
namespace Lorvomex.MF.Reports.Entities
{
	public class PW
	{
		public int Id { get; set; }
		public int? InventoryDocumentId { get; set; }
		public int DeliveryId { get; set; }
		public double Quantity { get; set; }
		public short Type { get; set; }
		public int InventoryDocumentPositionId { get; set; }
	}
}
