namespace Lorvomex.MF.Reports.Models.Machine
{
    /// <summary>
    /// A machine (MF.ProductionMachine).
    /// </summary>
    public class Machine
    {
        public int ID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
