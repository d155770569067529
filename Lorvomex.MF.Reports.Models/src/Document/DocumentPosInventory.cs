/*
 * Holds one issue line as it is put together. It records the BOM line and order, the product with
 * its code, name and unit, and an optional source warehouse with two stock figures. It also
 * records an optional delivery with its code and price, and the quantity.
 */
namespace Lorvomex.MF.Reports.Models.Document
{
    /// <summary>
    /// A line of an issue document being built: BOM line, product, source warehouse and delivery.
    /// </summary>
    public class DocumentPosInventory
    {
        public int BomItemId { get; set; }
        public int OrderId { get; set; }
        public string OrderDocNumber { get; set; }
        public int BomLp { get; set; }
        public int ItemId { get; set; }
        public string ItemUom { get; set; }
        public string ItemCode { get; set; }
        public string ItemName { get; set; }
        /// <summary>
        /// SourceSiteId is nullable here, while BomItemDCOD.SourceSiteId uses 0 for a line without
        /// a source warehouse. Copying between the two has to map 0 and null.
        /// </summary>
        public int? SourceSiteId { get; set; }
        public string SourceSiteCode { get; set; }
        public string SourceSiteName { get; set; }
        public decimal? SourceSiteState { get; set; }
        public decimal? SourceSiteStateTrade { get; set; }
        public int? IdDelivery { get; set; }
        public string DeliveryCode { get; set; }
        /// <summary>
        /// DeliveryPrice is not nullable, so it stays 0 when no delivery is set.
        /// </summary>
        public decimal DeliveryPrice { get; set; }
        public decimal Qty { get; set; }
    }
}
