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

        /// <summary>
        /// Unit of the product the receipt quantity is entered in (see
        /// IProductsRepository.GetSelectedUoM); null for the product's own unit.
        /// </summary>
        public int? UoMSelected { get; set; }
        public int? ReceiptGroup { get; set; }

        /// <summary>
        /// Largest quantity one receipt may take; 0 for no limit. MF.ProductionReceipt's entity
        /// does not read it yet, so it stays 0.
        /// </summary>
        public decimal LotSize { get; set; }
    }
}
