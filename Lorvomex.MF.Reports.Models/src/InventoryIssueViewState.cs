namespace Lorvomex.MF.Reports.Models
{
    /// <summary>
    /// What a stock screen lists: New the BOM lines, First the warehouses of the selected line,
    /// Second its deliveries; Receipt the product receipt.
    /// </summary>
    public enum InventoryIssueViewState
    {
        New,
        First,
        Second,
        Receipt
    }
}
