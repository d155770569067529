/*
 * Machine center whose Machines collection is the reverse side of ProductionMachine.MachineCenter;
 * DepartmentID is optional.
 */
using System.Collections.Generic;

namespace Lorvomex.MF.Reports.Entities
{
	public class ProductionMachineCenter
	{
		public int ID { get; set; }
		public string Name { get; set; }
		public string Code { get; set; }
		public int? DepartmentID { get; set; }

		public virtual ICollection<ProductionMachine> Machines { get; set; }
	}
}
