/*
 * Defines one attachment record and five subtypes. Each subtype adds a single nullable id for the
 * thing it belongs to: a receipt, an order, an operation, an order operation or a receipt
 * operation. The file bytes, extension, description, link and picture type all live on the base,
 * so a list can hold any mix of subtypes as DocumentBase.
 */
namespace Lorvomex.MF.Reports.Models.Attachment
{
    /// <summary>
    /// An attachment shown on the documentation screen: its file (Picture) and extension.
    /// </summary>
    public class DocumentBase
    {
        public int ID { get; set; }
        public string Description { get; set; }
        public byte[] Picture { get; set; }
        public string Extension { get; set; }
        /// <summary>
        /// PictureType is nullable, so an attachment need not carry one.
        /// </summary>
        public int? PictureType { get; set; }
        public string Link { get; set; }
    }

    public class ReceiptDocument : DocumentBase
    {
        public int? ReceiptID { get; set; }
    }

    public class OrderDocument : DocumentBase
    {
        public int? OrderID { get; set; }
    }

    public class OperationDocument : DocumentBase
    {
        public int? OperationId { get; set; }
    }

    public class OrderOperationDocument : DocumentBase
    {
        public int? OrderOperationId { get; set; }
    }

    public class ReceiptOperationDocument : DocumentBase
    {
        public int? ReceiptOperationId { get; set; }
    }
}
