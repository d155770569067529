namespace Lorvomex.MF.Reports.Models.Machine
{
    /// <summary>
    /// A machine (MF.ProductionMachine) and the machine center it belongs to, if any.
    /// </summary>
    public class Machine
    {
        public int ID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public int? MachineCenterId { get; set; }
    }
}
