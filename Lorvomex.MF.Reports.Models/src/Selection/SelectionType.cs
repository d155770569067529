namespace Lorvomex.MF.Reports.Models
{
    /// <summary>
    /// Which step the work card's selection screen opens with.
    /// </summary>
    public enum SelectionType
    {
        Operation,
        Machine
    }
}
