/*
 * Holds one return request as plain settable properties: the order and BOM line, the issue
 * document line the quantity comes off, and the item's code, name, unit and price.
 */
namespace Lorvomex.MF.Reports.Models.Document
{
    /// <summary>
    /// What to return: a quantity off one line of an issue document.
    /// </summary>
    public class InfoToDocumentCorrection
    {
        public int IdOrder { get; set; }
        public string OrderDocNumber { get; set; }
        public int IdOrderBom { get; set; }
        public int DocumentId { get; set; }
        public int DocumentPosId { get; set; }
        public int DocumentPosLp { get; set; }
        /// <summary>
        /// Nullable here, so a request may name no warehouse.
        /// </summary>
        public int? IdSite { get; set; }
        public int IdItem { get; set; }
        public string ItemCode { get; set; }
        public string ItemName { get; set; }
        public string ItemUom { get; set; }
        public decimal ItemPrice { get; set; }
        public decimal Qty { get; set; }
    }
}
