/*
 * Machine with Name and Code, optionally assigned to a ProductionMachineCenter through
 * MachineCenterID and the MachineCenter navigation.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorvomex.MF.Reports.Entities
{
	public class ProductionMachine
	{
		public int ID { get; set; }
		public string Name { get; set; }
		public string Code { get; set; }
		public int? MachineCenterID { get; set; }
		public virtual ProductionMachineCenter MachineCenter { get; set; }

    }
}
