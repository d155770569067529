namespace Lorvomex.MF.Reports.Models.Operation
{
    /// <summary>
    /// An operation template (MF.ProductionOperation).
    /// </summary>
    public class Operation
    {
        public int Id { get; set; }
        public string OperationName { get; set; }
        public string OperationCode { get; set; }
    }
}
