namespace Lorvomex.MF.Reports.Models.Operation
{
    /// <summary>
    /// State of the selected operation on a machine, as the work card shows it.
    /// </summary>
    public enum OperationState
    {
        Starting,
        InProgress,
        ScheduledForAnotherEmployee,
        StartedByOtherUser,
        Discontinued
    }
}
