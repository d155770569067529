namespace Lorvomex.MF.Reports.Models
{
    using System.Collections.Generic;
    using System.Linq;
    using Lorvomex.MF.Reports.Models.Document;
    using Lorvomex.MF.Reports.Models.Order;

    /// <summary>
    /// What BomService.MakeInventoryDocument is to write. An issue takes the selected order's BOM
    /// lines, a receipt its Quantity (of the product, or of TrashItem for scrap), a correction the
    /// lines or the document it corrects.
    /// </summary>
    public class MakeInventoryDocumentParam
    {
        public MakeInventoryDocumentParam(StockDocKind kind)
        {
            Kind = kind;
        }

        public MakeInventoryDocumentParam(StockDocKind kind, decimal quantity)
        {
            Kind = kind;
            Quantity = quantity;
        }

        /// <summary>
        /// Receipt correction: the quantity the document's line is to have after it.
        /// </summary>
        public MakeInventoryDocumentParam(StockDocKind kind, decimal quantity, InventoryDocumentDTO document)
        {
            Kind = kind;
            Quantity = quantity;
            Document = document;
        }

        /// <summary>
        /// Issue correction: each line's QtyToCorrection is returned from the issue documents among
        /// documents.
        /// </summary>
        public MakeInventoryDocumentParam(IEnumerable<BomItem> bomItems, StockDocKind kind, IEnumerable<InventoryDocumentDTO> documents)
        {
            Kind = kind;
            BomItems = bomItems?.ToList() ?? new List<BomItem>();
            Documents = documents?.ToList() ?? new List<InventoryDocumentDTO>();
        }

        public StockDocKind Kind { get; }
        public decimal Quantity { get; }
        public InventoryDocumentDTO Document { get; }
        public List<BomItem> BomItems { get; } = new List<BomItem>();
        public List<InventoryDocumentDTO> Documents { get; } = new List<InventoryDocumentDTO>();
        public bool IsTrashIncome { get; set; }
        public Trash.Trash TrashItem { get; set; }
    }
}
