/*
 * Demand row of a plan with optional item, due date, priority and QTYRequired, linked to a
 * PlanDetail; PlanId and DetailID are nullable, and IsCurrentReservation is a required flag.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Lorvomex.MF.Reports.Entities
{
	public class ProductionPlanDemand
	{
		public int Id { get; set; }

		public int? PlanId { get; set; }
		
		public int? ItemID { get; set; }
		
		public ProductionPlanDetail PlanDetail { get; set; }

		public int? SalesOrderLineId { get; set; }

		public DateTime? DueDate { get; set; }

		public int? Priority { get; set; }

		public int? SalesOrderLineID { get; set; }

		public decimal? QTYRequired { get; set; }

		public bool IsCurrentReservation { get; set; }

		public int? DetailID { get; set; }
	}
}
