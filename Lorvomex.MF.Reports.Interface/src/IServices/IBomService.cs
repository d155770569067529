namespace Lorvomex.MF.Reports.Interface.IServices
{
    using System;
    using System.Collections.Generic;
    using Lorvomex.MF.Reports.Models;
    using Lorvomex.MF.Reports.Models.Delivery;
    using Lorvomex.MF.Reports.Models.Document;
    using Lorvomex.MF.Reports.Models.Order;
    using Lorvomex.MF.Reports.Models.Trash;
    using Lorvomex.MF.Reports.Models.Utils;

    public interface IBomService
    {
        /// <summary>
        /// Whether stock issue documents were made for the order.
        /// </summary>
        bool AreIssueDocumentsExists(Order order);

        /// <summary>
        /// Writes the stock documents the parameter asks for through the ERP integration, for the
        /// selected order. Gives the outcome with the message for the worker, and the lines of the
        /// documents written (MF.ProductionInventory rows, StockDocumentID set).
        /// </summary>
        Tuple<FeedbackMessage, List<object>> MakeInventoryDocument(MakeInventoryDocumentParam param);

        /// <summary>
        /// The scrap receipt lines of the order's scrap line.
        /// </summary>
        List<InventoryDocumentDTO> GetTrashDocuments(Trash trash);

        /// <summary>
        /// The scrap receipt lines of the order.
        /// </summary>
        List<InventoryDocumentDTO> GetTrashDocuments(int orderId);

        /// <summary>
        /// The order's receipt lines of its product, with their quantity after corrections.
        /// </summary>
        IEnumerable<InventoryDocumentDTO> GetIncomeDocumentForCorrection(int orderId);

        /// <summary>
        /// Reads each line's quantity after its corrections into QtyAfterCorrection.
        /// </summary>
        void GetQuantityAfterCorrection(IEnumerable<InventoryDocumentDTO> documents);

        /// <summary>
        /// The order's receipt lines of its product made for the serial number (delivery
        /// reservation).
        /// </summary>
        IEnumerable<InventoryDocumentDTO> GetIncomeDocumentByTypeSerialNumberId(int orderId, int serialNumberId);

        /// <summary>
        /// The order's receipt lines of its product made with the kind of numbering given (0 none,
        /// 1 serial numbers, 2 lot numbers) or with none recorded.
        /// </summary>
        IEnumerable<InventoryDocumentDTO> GetIncomeDocumentByTypeSerialNumber(int orderId, int typeSerialNumbers);

        /// <summary>
        /// The deliveries a receipt line made (HM.PW of the line).
        /// </summary>
        List<DeliveryDTO> GetDeliveriesByRwDocumentPosition(int? stockDocLineId);
    }
}
