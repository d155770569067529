namespace Lorvomex.MF.Reports.Models
{
    /// <summary>
    /// How the worker's own operations are listed (setting UserOperationsViewType).
    /// </summary>
    public enum UserOperationsViewType
    {
        Grid,
        Cards
    }
}
