/*
 * Data record with integer keys, an optional DeliveryDate, a nullable Iddkpz and double-typed
 * ProductState and Value amounts.
 */
namespace Lorvomex.MF.Reports.Entities
{
	public class DW
	{
		public int Id { get; set; }
		public string Code { get; set; }
		public int ProductId { get; set; }
		public System.DateTime? DeliveryDate { get; set; }
		public int InventoryId { get; set; }
		public int? Iddkpz { get; set; }
		public double ProductState { get; set; }
		public double Value { get; set; }
		public int Bufor { get; set; }
		public int Number { get; set; }
	}
}
