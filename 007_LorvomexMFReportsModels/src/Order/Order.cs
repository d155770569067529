namespace Lorvomex.MF.Reports.Models.Order
{
    /// <summary>
    /// A production order with what the screens and documents read of it.
    /// </summary>
    public class Order
    {
        public int ID { get; set; }
        public string DocNumber { get; set; }
        public OrderStatus OrderStatus { get; set; }
        public int? ReceiptID { get; set; }
        public int? ParentOrderLineID { get; set; }
        public int DestSiteID { get; set; }
        public Product ProductView { get; set; }
        public OrderType OrderType { get; set; }
        public Plan Plan { get; set; }
        public PlanDetail PlanDetail { get; set; }
    }
}
