/*
 * Holds a production plan's id, number and the demands it covers.
 */
namespace Lorvomex.MF.Reports.Models.Order
{
    using System.Collections.Generic;
    using Lorvomex.MF.Reports.Models.Plan;

    public class Plan
    {
        public int Id { get; set; }
        public string Number { get; set; }
        public ICollection<PlanDemand> PlanDemands { get; set; }
    }
}
