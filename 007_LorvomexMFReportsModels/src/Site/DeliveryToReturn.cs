namespace Lorvomex.MF.Reports.Models.Site
{
    /// <summary>
    /// An issued document line that can still be returned.
    /// </summary>
    public class DeliveryToReturn
    {
        public int DocumentId { get; set; }
        public int DocumentPosId { get; set; }
        public string DocumentCode { get; set; }
        public int Id { get; set; }
        public string SiteName { get; set; }
        public string SiteCode { get; set; }
        public decimal QtyCollected { get; set; }
        public int ItemId { get; set; }
        public string ItemName { get; set; }
        public string ItemCode { get; set; }
        public string ItemUom { get; set; }
        public decimal ItemPrice { get; set; }
        public int DocumentPosLp { get; set; }
    }
}
