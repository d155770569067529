/*
 * Declares the panel's document work: finding documents to correct, creating issue and receipt
 * documents and their corrections for a serial number, and listing attachments of receipts, orders
 * and operations. It also has get and set pairs for the documentation kind and the report
 * templates.
 */
namespace Lorvomex.MF.Reports.Interface.IServices
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using Lorvomex.MF.Reports.Entities;
    using Lorvomex.MF.Reports.Models;
    using Lorvomex.MF.Reports.Models.Attachment;
    using Lorvomex.MF.Reports.Models.Document;
    using Lorvomex.MF.Reports.Models.Order;

    public interface IDocumentService
    {
        IEnumerable<DocumentInventory> GetDocumentsToCorrection(int orderId, int idtw);
        /// <summary>
        /// Same as the method above, also narrowed by numberId.
        /// </summary>
        IEnumerable<DocumentInventory> GetDocumentsToCorrectionByNumber(int orderId, int idtw, int numberId);
        IEnumerable<DocumentPosInventory> GetInfoAboutBom(List<InfoToDocument> itemsToDocument);
        /// <summary>
        /// Like the other create calls, gives a bool beside int results; bufor is a flag each of
        /// them takes.
        /// </summary>
        Tuple<bool, List<int>> CreateIssueDocumentForSN(List<InfoToDocument> itemsToDocument, int serialNumberId, string description, bool bufor);
        Tuple<bool, int> CreateIncomeDocumentForSN(DocumentIncome documentIncome, NumberSerial numberSerial, Order order, bool bufor, string countryOfOrygin = "");
        Tuple<bool, int> CreateIncomeCorrectionDocumentForSN(DocumentIncomeCorrection documentIncomeCorrection, bool bufor);
        Tuple<bool, List<int>> CreateIssueDocumentCorrectionForSN(List<InfoToDocumentCorrection> itemsToDocument, int numerSerialId, string description, bool bufor);
        ICollection<DocumentBase> GetReceiptDocuments(int? receiptId);
        ICollection<DocumentBase> GetOrderDocuments(int? orderId);
        /// <summary>
        /// Each of these three takes an expression over its own attachment entity, so the caller
        /// builds the filter.
        /// </summary>
        ICollection<DocumentBase> GetOperationDocuments(Expression<Func<ProductionOperationAttachments, bool>> predicate);
        ICollection<DocumentBase> GetOrderOperationDocuments(Expression<Func<ProductionOrderOperationAttachments, bool>> predicate);
        ICollection<DocumentBase> GetReceiptOperationDocuments(Expression<Func<ProductionReceiptOperationAttachments, bool>> predicate);
        bool DoesDocumentExists();
        GetDocumentationFor GetDocumentationForValue();
        /// <summary>
        /// Takes the same enum type that INavigationService.GoToDocumentation receives.
        /// </summary>
        void SetGetDocumentationFor(GetDocumentationFor value);
        int GetReceiptOperationId();
        List<RepxItem> GetRepxDocuments();
        void SetRepxDocuments(List<RepxItem> repxItems);
        bool AddDocumentToDatabase(List<ProductionInventory> documentPositions);
        /// <summary>
        /// The stock document type depends on both the DockType and the order type id.
        /// </summary>
        VExtStockDocTypes GetInventoryDocumentType(DockType dockType, int orderTypeId);
        string GetContractorCode(int orderId);
    }
}
