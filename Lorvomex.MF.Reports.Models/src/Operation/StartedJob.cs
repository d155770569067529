namespace Lorvomex.MF.Reports.Models.Operation
{
    using System;
    using Lorvomex.MF.Reports.Models.Machine;

    /// <summary>
    /// A start of a planned job (MF.ProductionOrderStartedJob); DateEnd and the finished job are
    /// set when it is stopped or finished.
    /// </summary>
    public class StartedJob
    {
        public int Id { get; set; }
        public DateTime DateStart { get; set; }
        public DateTime? DateEnd { get; set; }
        public int PlannedJobID { get; set; }
        public PlannedJob PlannedJob { get; set; }
        public int? MachineID { get; set; }
        public Machine Machine { get; set; }
        public int? FinishedJobId { get; set; }
        public FinishedJob FinishedJob { get; set; }
    }
}
