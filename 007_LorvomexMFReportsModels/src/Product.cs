namespace Lorvomex.MF.Reports.Models
{
    /// <summary>
    /// A product of the ERP (MF.ProductionInventoryItem), identified by its ERP id HMID.
    /// </summary>
    public class Product
    {
        public int HMID { get; set; }
        public string ItemCode { get; set; }
        public string ItemName { get; set; }
        public string UoM { get; set; }
    }
}
