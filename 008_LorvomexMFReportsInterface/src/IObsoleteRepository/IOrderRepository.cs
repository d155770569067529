namespace Lorvomex.MF.Reports.Interface.IObsoleteRepository
{
    using Lorvomex.MF.Reports.Models.Operation;
    using Lorvomex.MF.Reports.Models.Order;

    /// <summary>
    /// The order and operation the worker has chosen.
    /// </summary>
    public interface IOrderRepository
    {
        Order SelectedOrder { get; set; }
        OrderOperation SelectedOperation { get; set; }
    }
}
