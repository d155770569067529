/*
 * Plan header with a Number string and the PlanDemands collection of its ProductionPlanDemand
 * rows.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Lorvomex.MF.Reports.Entities
{
	public class ProductionPlan
	{
		public int Id { get; set; }
		
		public string Number { get; set; }

		public ICollection<ProductionPlanDemand> PlanDemands { get; set; }
	}
}
