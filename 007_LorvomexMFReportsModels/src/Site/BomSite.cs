namespace Lorvomex.MF.Reports.Models.Site
{
    /// <summary>
    /// A production warehouse with the stock of one product.
    /// </summary>
    public class BomSite
    {
        public int Id { get; set; }
        public string SiteName { get; set; }
        public string SiteCode { get; set; }
        public decimal SiteState { get; set; }
        public decimal SiteStateTrading { get; set; }
    }
}
