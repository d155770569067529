namespace Lorvomex.MF.Reports.Models.Plan
{
    using System;

    /// <summary>
    /// A demand of a production plan, usually a sales order line.
    /// </summary>
    public class PlanDemand
    {
        public int Id { get; set; }
        public int? ItemID { get; set; }
        public int? SalesOrderLineID { get; set; }
        public DateTime? DueDate { get; set; }
        public int? Priority { get; set; }
        public decimal? QTYRequired { get; set; }
        public bool IsCurrentReservation { get; set; }
    }
}
