namespace Lorvomex.MF.Reports.Models
{
    /// <summary>
    /// Which documentation the worker has asked for: the receipt's, the order's or the operation's.
    /// </summary>
    public enum DocumentationTypeToggled
    {
        None,
        ReceiptToggled,
        OrderToggled,
        OperationToggled
    }
}
