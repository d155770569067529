namespace Lorvomex.MF.Reports.Models
{
    /// <summary>
    /// Kind of stock document whose ERP document type is looked up.
    /// </summary>
    public enum DockType
    {
        Issue,
        IssueCorrection,
        Income,
        IncomeCorrection,
        IncomeTrash,
        IncomeTrashCorrection,
        Receipt
    }
}
