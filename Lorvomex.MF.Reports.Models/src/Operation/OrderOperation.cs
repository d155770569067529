namespace Lorvomex.MF.Reports.Models.Operation
{
    using Lorvomex.MF.Reports.Models.Machine;

    /// <summary>
    /// An operation of a production order (MF.ProductionOrderOperation), on an optional machine
    /// or machine center.
    /// </summary>
    public class OrderOperation
    {
        public int ID { get; set; }
        public int? OrderId { get; set; }
        public Order.Order Order { get; set; }
        public int? OperationId { get; set; }
        public Operation Operation { get; set; }
        public int? MachineCenterId { get; set; }
        public Machine Machine { get; set; }
        public string LineComment { get; set; }

        /// <summary>
        /// The operation's planned output (OutputQTY).
        /// </summary>
        public decimal? QTYPlanned { get; set; }
        public decimal? QTYProduced { get; set; }
    }
}
