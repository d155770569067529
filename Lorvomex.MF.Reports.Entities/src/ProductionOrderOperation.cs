/*
 * One operation step on an order, keyed by Id through IEntity<int>, with optional links to a
 * machine, the order and the operation definition, each held as a nullable id plus navigation.
 */
using System.ComponentModel.DataAnnotations;
using Lorvomex.MF.Reports.Entities.Interface;

namespace Lorvomex.MF.Reports.Entities
{
	public class ProductionOrderOperation : IEntity<int>
	{
		public int Id { get; set; }
		public int? MachineId { get; set; }
		public ProductionMachine ProductionMachine { get; set; }
		public int? OrderId { get; set; }
		public ProductionOrder ProductionOrder { get; set; }
		public int? OperationId { get; set; }
		public ProductionOperation ProductionOperation { get; set; }
		public string LineComment { get; set; }
		public int? OperationStatus { get; set; }
		public decimal? RealTime { get; set; }
		public decimal? QTYRejected { get; set; }
		public decimal? QTYProduced { get; set; }
		public decimal? OutputQTY { get; set; }
		public decimal? UnitQTY { get; set; }
		public string UoM { get; set; }
		/// <summary>
		/// MachineCenterId has no navigation object, unlike MachineId.
		/// </summary>
		public int? MachineCenterId { get; set; }
		public int? OptimisticLockField { get; set; }
	}
}
