/*
 * Work reported against an order operation, with worker, machine, start and end times, QTYMaked
 * and QTYRotten amounts and WorkHours.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Lorvomex.MF.Reports.Entities
{
	public class ProductionOrderJob
	{
		public int Id { get; set; }
		public int? UserIDExt { get; set; }
		public int? WorkerID { get; set; }
		public int? OperationID { get; set; }
		public virtual ProductionOrderOperation OrderOperation { get; set; }
		public string Comments { get; set; }
		public DateTime? DateEnd { get; set; }
		public DateTime? DateStart { get; set; }
		public int? MachineID { get; set; }
		public virtual ProductionMachine Machine { get; set; }
		/// <summary>
		/// OperationCompleted and WorkHours are non-nullable, so a new record reads false and 0
		/// until set, while date and quantity fields stay null.
		/// </summary>
		public bool OperationCompleted { get; set; }
		public DateTime? OperationDate { get; set; }
		public int OptimisticLockField { get; set; }
		public int? OrderID { get; set; }
		public decimal? QTYMaked { get; set; }
		public decimal? QTYRotten { get; set; }
		public string UserName { get; set; }
		public decimal WorkHours { get; set; }
	}
}
