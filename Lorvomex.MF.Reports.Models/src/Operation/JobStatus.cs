namespace Lorvomex.MF.Reports.Models.Operation
{
    /// <summary>
    /// State of a worker's planned job: planned, started (a started job is open), stopped
    /// (reported without finishing) or completed.
    /// </summary>
    public enum JobStatus
    {
        Planned,
        Started,
        Stopped,
        Completed
    }
}
