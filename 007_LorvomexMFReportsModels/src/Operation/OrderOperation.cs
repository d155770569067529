namespace Lorvomex.MF.Reports.Models.Operation
{
    /// <summary>
    /// An operation of a production order.
    /// </summary>
    public class OrderOperation
    {
        public int ID { get; set; }
        public Operation Operation { get; set; }
    }
}
