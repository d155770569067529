/*
 * Plan detail that can point to another detail as MasterProduct through MasterProductID, forming a
 * parent chain, and owns PlanDemands.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Lorvomex.MF.Reports.Entities
{
	public class ProductionPlanDetail
	{
		public int Id { get; set; }

		public int PlanId { get; set; }

		public int? MasterProductID { get; set; }
		
		public ProductionPlanDetail MasterProduct { get; set; }

		public ICollection<ProductionPlanDemand> PlanDemands { get; set; }
	}
}
