namespace Lorvomex.MF.Reports.Models.Order
{
    using System.Collections.Generic;
    using Lorvomex.MF.Reports.Models.Plan;

    /// <summary>
    /// A line of a production plan; a sub-order's line points at its master product's line.
    /// </summary>
    public class PlanDetail
    {
        public int Id { get; set; }
        public int PlanId { get; set; }
        public PlanDetail MasterProduct { get; set; }
        public ICollection<PlanDemand> PlanDemands { get; set; }
    }
}
