using System.Collections.Generic;
using Lorvomex.MF.Reports.Models.Document;

namespace Lorvomex.MF.Reports.Views.ViewModels.InventoryDCOD
{
    /// <summary>
    /// Called with the lines to issue before the document is sent; the handler may set the
    /// document's description.
    /// </summary>
    public delegate void IssueInventoryDCODBeforeCreateDocumentDelegate(List<InfoToDocument> itemsToDocument, ref string description);

    /// <summary>
    /// Called only after a successful creation, with the ids of the documents created.
    /// </summary>
    public delegate void IssueInventoryDCODAfterCreateDocumentDelegate(List<int> idDocuments);

    /// <summary>
    /// Called with the lines to return before the correction is sent; the handler may set its
    /// description.
    /// </summary>
    public delegate void IssueCorrectionDCODBeforeCreateDocumentDelegate(List<InfoToDocumentCorrection> itemsToDocument, ref string description);

    /// <summary>
    /// Called only after a successful creation, with the ids of the corrections created.
    /// </summary>
    public delegate void IssueCorrectionDCODAfterCreateDocumentDelegate(List<int> idDocuments);

    /// <summary>
    /// Called with the prepared receipt before it is sent, so a handler can change its fields.
    /// </summary>
    public delegate void IncomeInventoryDCODBeforeCreateDocumentDelegate(DocumentIncome document);

    /// <summary>
    /// Called only after a successful creation, with the id returned by the document service.
    /// </summary>
    public delegate void IncomeInventoryDCODAfterCreateDocumentDelegate(int? idDocument);
}
