namespace Lorvomex.MF.Reports.Models.Operation
{
    using System;

    /// <summary>
    /// A job planned for a worker on an order operation (MF.ProductionOrderPlannedJob).
    /// </summary>
    public class PlannedJob
    {
        public int Id { get; set; }
        public int? WorkerId { get; set; }
        public int? OperationID { get; set; }
        public OrderOperation OrderOperation { get; set; }
        public int? MachineID { get; set; }
        public string MachineName { get; set; }
        public string MachineCenterName { get; set; }
        public DateTime? OperationDate { get; set; }
        public DateTime? DateStart { get; set; }
        public DateTime? DateEnd { get; set; }
        public decimal? QTYPlanned { get; set; }
        public decimal? QTYMaked { get; set; }
        public decimal? QTYRotten { get; set; }
        public JobStatus JobStatus { get; set; }
        public bool? OperationCompleted { get; set; }

        /// <summary>
        /// The open started job of this planned job, when it is started.
        /// </summary>
        public StartedJob StartedJob { get; set; }
    }
}
