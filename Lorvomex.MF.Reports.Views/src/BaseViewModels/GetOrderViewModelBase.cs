using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Interface.IDialogBox;
using Lorvomex.MF.Reports.Interface.ILocator;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Interface.IViewModel;
using Lorvomex.MF.Reports.Models;
using Lorvomex.MF.Reports.Models.Order;
using Sage.PL.Reports.Keyboard.Interfaces;

namespace Lorvomex.MF.Reports.Views.BaseViewModels
{
    /// <summary>
    /// Order choice shared by the screens that start from an order: by its number typed or
    /// scanned into OrderText, from the list of open orders, or the last one chosen. The order
    /// found becomes the selected order.
    /// </summary>
    public abstract class GetOrderViewModelBase : ObservableObject
    {
        private static string _lastOrderNumber;

        private readonly ICleanerService _cleanerService;
        private readonly IOrderService _orderService;
        private readonly INavigationService _navigationService;
        private readonly INumericKeyboardServices _numericKeyboardServices;
        private readonly IUserRepository _userRepository;
        private string _orderText;
        private ICommand _shellScanCommand;

        protected GetOrderViewModelBase(ICleanerService cleanerService, IOrderService orderService, INavigationService navigationService,
            IReportServices reportServices, INumericKeyboardServices numericKeyboardServices, IKeyboardServices keyboardServices,
            IOrderRepository orderRepository, ILanguageManager languageManager, IUserRepository userRepository)
        {
            _cleanerService = cleanerService;
            _orderService = orderService;
            _navigationService = navigationService;
            _numericKeyboardServices = numericKeyboardServices;
            _userRepository = userRepository;
            OrderRepository = orderRepository;
            LanguageManager = languageManager;
            FindOrderCommand = new RelayCommand(() => GetOrderByText(OrderText));
            ChooseOrderCommand = new AsyncRelayCommand(async () =>
            {
                await SelectOrdersFromList();
                if (OrderRepository.SelectedOrder != null) _navigationService.ReturnCommand.Execute(null);
            });
            LastOrderCommand = new RelayCommand(() =>
            {
                OrderText = LastOrderNumber;
                GetOrderByText(OrderText);
            });
        }

        public IOrderRepository OrderRepository { get; }

        /// <summary>
        /// The order choice a screen offers: by the number in OrderText, from the list, or the
        /// last one.
        /// </summary>
        public ICommand FindOrderCommand { get; }
        public ICommand ChooseOrderCommand { get; }
        public ICommand LastOrderCommand { get; }
        public ILanguageManager LanguageManager { get; }

        public string OrderText
        {
            get => _orderText;
            set => SetProperty(ref _orderText, value);
        }

        /// <summary>
        /// Number of the order chosen last on any of these screens.
        /// </summary>
        public string LastOrderNumber
        {
            get => _lastOrderNumber;
            set
            {
                _lastOrderNumber = value;
                OnPropertyChanged();
            }
        }

        protected void Loaded()
        {
            _numericKeyboardServices.Close();
            OrderText = OrderRepository.SelectedOrder?.DocNumber ?? string.Empty;
            OnPropertyChanged(nameof(LastOrderNumber));
            // A scanned order number finds the order as a typed one does, until Unloaded gives the
            // shell's scanner back.
            var shell = Ioc.Default.GetRequiredService<IShellViewModel>();
            _shellScanCommand = shell.CodeScannedCommand;
            shell.CodeScannedCommand = new RelayCommand<object>(code => GetOrderByText(code as string));
        }

        protected void Unloaded()
        {
            Ioc.Default.GetRequiredService<IShellViewModel>().CodeScannedCommand = _shellScanCommand;
        }

        /// <summary>
        /// Selects the order with this number; an unknown number clears the selection and tells
        /// the worker.
        /// </summary>
        public void GetOrderByText(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return;
            var order = _orderService.GetOrderByNumber(text);
            if (order == null)
            {
                OrderRepository.SelectedOrder = null;
                Ioc.Default.GetRequiredService<IDialogService>().ShowMessage(LanguageManager.CommonManager.OrderNotFound);
                return;
            }

            SelectOrder(order);
        }

        /// <summary>
        /// Lets the worker pick one of the open orders; the selection stays empty when the worker
        /// leaves the list without choosing.
        /// </summary>
        public async Task SelectOrdersFromList()
        {
            OrderRepository.SelectedOrder = null;
            var items = _orderService.GetOrdersToSelect()
                .Select(o => new SelectionItem($"{o.DocNumber}\n{o.ProductView?.ItemName}", o))
                .ToList();
            var returnView = _navigationService.SelectedView;
            var chosen = await _navigationService.ShowSelectionView<Order>(new SelectionParam(_ => returnView) { ItemSource = items }, true, true);
            if (chosen != null)
                SelectOrder(_orderService.GetOrderWithAllDependencies(chosen.ID));
        }

        private void SelectOrder(Order order)
        {
            if (order == null) return;
            if (!_userRepository.IsSelectedErpUserPermittedToOrderType(order.OrderType))
            {
                OrderRepository.SelectedOrder = null;
                Ioc.Default.GetRequiredService<IDialogService>().ShowMessage(LanguageManager.CommonManager.NoDepartmentPermissionToOrder);
                // A pick refused here goes back from the list, which answers no more taps once picked.
                if (_navigationService.SelectedView == Ioc.Default.GetRequiredService<IViewsLocator>().SelectionView)
                    _navigationService.ReturnCommand.Execute(null);
                return;
            }

            _cleanerService.CleanSelectedOperation();
            OrderRepository.SelectedOrder = order;
            OrderText = order.DocNumber;
            LastOrderNumber = order.DocNumber;
        }
    }
}
