/*
 * DateStart is required while DateEnd and FinishedJobId are nullable; each record ties a planned
 * job to an optional machine and an optional finished ProductionOrderJob.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Lorvomex.MF.Reports.Entities
{
	public class ProductionOrderStartedJob
	{
		public int Id { get; set; }

		public DateTime DateStart { get; set; }

        public DateTime? DateEnd { get; set; }

        public int PlannedJobID { get; set; }
		public virtual ProductionOrderPlannedJob PlannedJob { get; set; }

        public int? MachineID { get; set; }
		public virtual ProductionMachine Machine { get; set; }

        public int? FinishedJobId { get; set; }
		public virtual ProductionOrderJob FinishedJob { get; set; }
	}
}
