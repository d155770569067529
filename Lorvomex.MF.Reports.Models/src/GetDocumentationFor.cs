namespace Lorvomex.MF.Reports.Models
{
    /// <summary>
    /// Which attachments the documentation screen shows.
    /// </summary>
    public enum GetDocumentationFor
    {
        Receipt,
        Order,
        OperationTemplate,
        Repx
    }
}
