namespace Lorvomex.MF.Reports.Models.Document
{
    /// <summary>
    /// What to issue: a BOM line's product from a warehouse and delivery.
    /// </summary>
    public class InfoToDocument
    {
        public int IdOrder { get; set; }
        public int IdOrderBom { get; set; }
        public int IdItem { get; set; }
        public int IdSite { get; set; }
        public int IdDelivery { get; set; }
        public decimal Qty { get; set; }
    }
}
