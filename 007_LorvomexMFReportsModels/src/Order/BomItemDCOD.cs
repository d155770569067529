namespace Lorvomex.MF.Reports.Models.Order
{
    /// <summary>
    /// A BOM line of a serial number with its planned and issued quantity.
    /// </summary>
    public class BomItemDCOD
    {
        public int BomItemId { get; set; }
        public int OrderId { get; set; }
        public int BomLp { get; set; }
        public int ItemId { get; set; }
        public string ItemUom { get; set; }
        public string ItemCode { get; set; }
        public string ItemName { get; set; }
        public decimal QtyCollected { get; set; }
        public decimal QtyPlanned { get; set; }
        public int? SourceSiteId { get; set; }
        public string SourceSiteCode { get; set; }
        public string SourceSiteName { get; set; }
        public decimal? SourceSiteState { get; set; }
        public decimal? SourceSiteStateTrade { get; set; }
    }
}
