namespace Lorvomex.MF.Reports.Models.Order
{
    /// <summary>
    /// A serial number (delivery reservation) of an order with its planned and received quantity.
    /// </summary>
    public class NumberSerial
    {
        public int IdNumber { get; set; }
        public int IdOrder { get; set; }
        public string Number { get; set; }
        public bool IsNumberSeries { get; set; }
        public decimal QtyPlanned { get; set; }
        public decimal QtyMaked { get; set; }
    }
}
