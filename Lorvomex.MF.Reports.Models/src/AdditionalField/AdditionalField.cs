namespace Lorvomex.MF.Reports.Models.AdditionalField
{
    /// <summary>
    /// Definition of an additional field of orders (MF.ProductionAdditionalFields).
    /// </summary>
    public class AdditionalField
    {
        public int Id { get; set; }
        public string Caption { get; set; }
        public string Type { get; set; }
    }
}
