using Lorvomex.MF.Reports.Entities;
using Lorvomex.MF.Reports.Models.Operation;

namespace Lorvomex.MF.Reports.Services
{
    /// <summary>
    /// The values of MF.ProductionOrderPlannedJob.JobStatus: those of JobStatus (0 planned,
    /// 1 started, 2 stopped, 3 completed) and Cancelled for a job the planner withdrew.
    /// </summary>
    internal static class JobStatusCodes
    {
        public const int Cancelled = 4;

        /// <summary>
        /// A job is started only while a started job of it is open; one stored as started without
        /// an open start counts as stopped.
        /// </summary>
        public static JobStatus ToJobStatus(ProductionOrderPlannedJob job, bool hasOpenStartedJob)
        {
            if (hasOpenStartedJob)
                return JobStatus.Started;
            if (job.OperationCompleted == true || job.JobStatus == (int)JobStatus.Completed)
                return JobStatus.Completed;
            if (job.JobStatus == (int)JobStatus.Started || job.JobStatus == (int)JobStatus.Stopped)
                return JobStatus.Stopped;
            return JobStatus.Planned;
        }
    }
}
