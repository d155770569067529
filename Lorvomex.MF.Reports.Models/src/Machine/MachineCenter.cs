using System.Collections.Generic;

namespace Lorvomex.MF.Reports.Models.Machine
{
    /// <summary>
    /// A machine center (MF.ProductionMachineCenter) and its machines.
    /// </summary>
    public class MachineCenter
    {
        public int ID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public List<Machine> Machines { get; set; } = new List<Machine>();
    }
}
