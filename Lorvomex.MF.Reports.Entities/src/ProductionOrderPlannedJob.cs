/*
 * Scheduled job for an order operation, with planned times and QTYPlanned beside QTYMaked and
 * QTYRotten, and worker, machine center and machine names held as strings.
 */
using System.ComponentModel.DataAnnotations;
using System;

namespace Lorvomex.MF.Reports.Entities
{
	public class ProductionOrderPlannedJob
	{
		public int Id { get; set; }
		public DateTime? DateStart { get; set; }
		public DateTime? DateEnd { get; set; }
		public decimal? QTYMaked { get; set; }
		public decimal? QTYRotten { get; set; }
		public int? WorkerId { get; set; }
		public int? MachineID { get; set; }
		public int? OperationID { get; set; }
		public virtual ProductionOrderOperation OrderOperation { get; set; }
		public string WorkerName { get; set; }
		public string MachineCenterName { get; set; }
		public string MachineName { get; set; }
		public DateTime? OperationDate { get; set; }
		public decimal? QTYPlanned { get; set; }
		public string Description { get; set; }
		/// <summary>
		/// JobStatus and OperationCompleted are nullable, so a missing value is distinct from 0 or
		/// false.
		/// </summary>
		public int? JobStatus { get; set; }
		public bool? OperationCompleted { get; set; }
	}
} 
