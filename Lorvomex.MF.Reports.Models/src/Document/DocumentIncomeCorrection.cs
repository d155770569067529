/*
 * Carries a correction of one receipt document line. It holds the document and line ids with
 * PosDocumentLp, and the order, warehouse and product of the line. Qty and QtyToCorrection are the
 * two quantities involved.
 */
namespace Lorvomex.MF.Reports.Models.Document
{
    /// <summary>
    /// A correction of one receipt document line to a new quantity.
    /// </summary>
    public class DocumentIncomeCorrection
    {
        public int OrderId { get; set; }
        public string OrderDocNumber { get; set; }
        /// <summary>
        /// The ids, PosDocumentLp, site, item and Qty fields have the same types as on
        /// DocumentInventory, so a chosen DocumentInventory line can fill them.
        /// </summary>
        public int IdDocumentCorrection { get; set; }
        public int IdPosDocumentCorrection { get; set; }
        public int PosDocumentLp { get; set; }
        public int IdSite { get; set; }
        public string SiteCode { get; set; }
        public string SiteName { get; set; }
        public int IdItem { get; set; }
        public string ItemCode { get; set; }
        public string ItemName { get; set; }
        public string ItemUom { get; set; }
        public decimal Qty { get; set; }
        public decimal QtyToCorrection { get; set; }
        public string Description { get; set; }
    }
}
