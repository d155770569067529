using CommunityToolkit.Mvvm.ComponentModel;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Models.Operation;
using Lorvomex.MF.Reports.Models.Order;

namespace Lorvomex.MF.Reports.Repository.ObsoleteRepository
{
    /// <summary>
    /// The order, operation and serial number the worker has chosen; the screens bind to them, so
    /// a change is announced. Setting the order keeps the operation.
    /// </summary>
    public class OrderRepository : ObservableObject, IOrderRepository
    {
        private Order _selectedOrder;
        private OrderOperation _selectedOperation;
        private int? _selectedNumberSerialId;

        public Order SelectedOrder { get => _selectedOrder; set => SetProperty(ref _selectedOrder, value); }
        public OrderOperation SelectedOperation { get => _selectedOperation; set => SetProperty(ref _selectedOperation, value); }
        public int? SelectedNumberSerialId { get => _selectedNumberSerialId; set => SetProperty(ref _selectedNumberSerialId, value); }
    }
}
