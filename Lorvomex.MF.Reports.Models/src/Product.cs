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

        /// <summary>
        /// Further units; a converter is how many of UoM one such unit holds (0 when not set).
        /// </summary>
        public string UoMAdd1 { get; set; }
        public decimal UoMAdd1Converter { get; set; }
        public string UoMAdd2 { get; set; }
        public decimal UoMAdd2Converter { get; set; }
        public string UoMDef { get; set; }
        public decimal UoMDefConverter { get; set; }
    }
}
