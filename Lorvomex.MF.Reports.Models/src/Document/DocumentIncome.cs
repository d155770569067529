/*
 * Carries one receipt of finished goods: the order, the product with its code, name and unit, the
 * destination warehouse with its code and name, the quantity received and an optional description.
 */
namespace Lorvomex.MF.Reports.Models.Document
{
    /// <summary>
    /// A receipt of finished goods into the order's destination warehouse.
    /// </summary>
    public class DocumentIncome
    {
        public int OrderId { get; set; }
        public string OrderDocNumber { get; set; }
        public int IdItem { get; set; }
        public string ItemCode { get; set; }
        public string ItemName { get; set; }
        public string ItemUom { get; set; }
        public int IdDestSite { get; set; }
        public string SiteDestCode { get; set; }
        public string SiteDestName { get; set; }
        /// <summary>
        /// IncomeQty is a decimal, unlike the double QuantityToRelease on BomItem and Delivery.
        /// </summary>
        public decimal IncomeQty { get; set; }
        public string Description { get; set; }
    }
}
