/*
 * Product master data: identification strings, a nullable price, weight and dimension decimals,
 * serial and lot flags, an optional item group and three units of measure with converters. The
 * class has no Id property, and HMID is its only non-nullable integer.
 */
namespace Lorvomex.MF.Reports.Entities
{
	public class ProductionInventoryItem
	{
		public string ItemCode { get; set; }
		public string ItemName { get; set; }
		public string UoM { get; set; }
		public decimal? Price { get; set; }
		public decimal? Weight { get; set; }
		public decimal? Volume { get; set; }
		public decimal? Width { get; set; }
		public decimal? Length { get; set; }
		public decimal? Height { get; set; }
		public string Barcode { get; set; }
		public decimal? DeliveryDays { get; set; }
		public int HMID { get; set; }
		public bool? EnableSerialNumbers { get; set; }
		public bool? EnableLotNumbers { get; set; }
		public string SequencePattern { get; set; }
		public bool Traceability { get; set; }
		public bool ReservationOfOrderDeliveryNumber { get; set; }
		/// <summary>
		/// ItemGroupId and ItemGroup are both optional, so an item may carry neither.
		/// </summary>
		public int? ItemGroupId { get; set; }
		public ProductionInventoryItemGroup ItemGroup { get; set; }
		public string UoMAdd1 { get; set; }
		/// <summary>
		/// The three converter fields are non-nullable decimals, so unset ones read 0, not null.
		/// </summary>
		public decimal UoMAdd1Converter { get; set; }
		public string UoMAdd2 { get; set; }
		public decimal UoMAdd2Converter { get; set; }
		public string UoMDef { get; set; }
		public decimal UoMDefConverter { get; set; }
	}
}
