namespace Lorvomex.MF.Reports.Interface.IObsoleteRepository
{
    using Lorvomex.MF.Reports.Models.Operation;
    using Lorvomex.MF.Reports.Models.Order;

    /// <summary>
    /// The order, operation and serial number the worker has chosen. Setting the order keeps the
    /// operation.
    /// </summary>
    public interface IOrderRepository
    {
        Order SelectedOrder { get; set; }
        OrderOperation SelectedOperation { get; set; }
        int? SelectedNumberSerialId { get; set; }
    }
}
