namespace Lorvomex.MF.Reports.Models.Order
{
    /// <summary>
    /// The recipe (MF.ProductionReceipt) an order is made by.
    /// </summary>
    public class Receipt
    {
        public int Id { get; set; }
        public decimal UnitPrice { get; set; }
        public int? QTYPrecision { get; set; }
        public string Comments { get; set; }
    }
}
