namespace Lorvomex.MF.Reports.Models.Trash
{
    /// <summary>
    /// A waste line of an order (MF.ProductionOrderTrash) with the quantity already received.
    /// </summary>
    public class Trash
    {
        public int Id { get; set; }
        public int OrderId { get; set; }
        public int ItemId { get; set; }
        public string ItemCode { get; set; }
        public string ItemName { get; set; }
        public string ItemUoM { get; set; }
        public decimal QTYPlanned { get; set; }
        public decimal UnitPrice { get; set; }
        public int DestSiteId { get; set; }
        public decimal IncomeQuantity { get; set; }
    }
}
