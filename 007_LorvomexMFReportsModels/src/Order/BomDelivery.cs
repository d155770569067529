namespace Lorvomex.MF.Reports.Models.Order
{
    /// <summary>
    /// A free delivery of a product in a warehouse.
    /// </summary>
    public class BomDelivery
    {
        public int IdDelivery { get; set; }
        public int IdSite { get; set; }
        public string DeliveryCode { get; set; }
        public decimal Qty { get; set; }
    }
}
