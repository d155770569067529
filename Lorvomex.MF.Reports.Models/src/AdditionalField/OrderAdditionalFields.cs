namespace Lorvomex.MF.Reports.Models.AdditionalField
{
    /// <summary>
    /// Value of one additional field for one order (MF.ProductionOrderAdditionalFields).
    /// </summary>
    public class OrderAdditionalFields
    {
        public int Id { get; set; }
        public int OrderId { get; set; }
        public AdditionalField AdditionalField { get; set; }
        public string Value { get; set; }
    }
}
