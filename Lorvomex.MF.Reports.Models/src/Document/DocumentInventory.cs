namespace Lorvomex.MF.Reports.Models.Document
{
    using System;
    using CommunityToolkit.Mvvm.ComponentModel;

    /// <summary>
    /// A stock document line that can be corrected: an issue line (GetDocumentsToCorrection) or a
    /// serial number's receipt line with its first document (GetDocumentsToCorrectionByNumber).
    /// </summary>
    public class DocumentInventory : ObservableObject
    {
        private bool _isSelected;

        public int IdDocument { get; set; }
        public int IdPosDocument { get; set; }
        public int PosDocumentLp { get; set; }
        public int TypeDocument { get; set; }
        public string Code { get; set; }
        public int IdItem { get; set; }
        public string ItemName { get; set; }
        public string ItemCode { get; set; }
        public string ItemUom { get; set; }
        public int IdSite { get; set; }
        public string SiteName { get; set; }
        public string SiteCode { get; set; }
        public decimal Qty { get; set; }
        public DateTime? CreateDate { get; set; }
        public bool IsBuffer { get; set; }

        /// <summary>
        /// The order the document was made for; 0 when it has none.
        /// </summary>
        public int ProductionOrderId { get; set; }

        public int ParentDocumentId { get; set; }
        public string ParentDocumentCode { get; set; }
        public decimal InitQty { get; set; }
        public decimal QtyAfterCorrection { get; set; }
        public DateTime? CreateDateParent { get; set; }
        public DateTime? CreateDateCorrection { get; set; }
        public bool IsLastInBuffer { get; set; }

        /// <summary>
        /// The line chosen on the serial number's receipt correction screen.
        /// </summary>
        public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }
    }
}
