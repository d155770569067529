/*
 * Lets the worker reach an order's work card in three ways: typing the number and pressing Enter,
 * reopening the last order, or picking from a list. Each way ends in OpenWorkCard, which reads the
 * order from OrderRepository.SelectedOrder and asks IOrderService whether its status allows work.
 * It then either shows the service's message or closes the keyboard and navigates to WorkCardView.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Interface.IDialogBox;
using Lorvomex.MF.Reports.Interface.ILocator;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Views.BaseViewModels;
using Lorvomex.MF.Reports.Views.Views.WorkCard;
using Sage.PL.Reports.Keyboard.Interfaces;

namespace Lorvomex.MF.Reports.Views.ViewModels.WorkCard
{
    /// <summary>
    /// Order choice behind the Work card tile: the chosen order's work card opens when the order
    /// can still be worked on.
    /// </summary>
    public class GetOrderViewModel : GetOrderViewModelBase
    {
        private readonly IOrderService _orderService;
        private readonly INavigationService _navigationService;
        private readonly IDialogService _dialogService;
        public GetOrderView View;

        public GetOrderViewModel(ICleanerService cleanerService, IOrderService orderService, INavigationService navigationService,
            IReportServices reportServices, INumericKeyboardServices numericKeyboardServices, IKeyboardServices keyboardServices,
            IOrderRepository orderRepository, ILanguageManager languageManager, IUserRepository userRepository, IDialogService dialogService)
            : base(cleanerService, orderService, navigationService, reportServices, numericKeyboardServices, keyboardServices, orderRepository, languageManager, userRepository)
        {
            _orderService = orderService;
            _navigationService = navigationService;
            _dialogService = dialogService;
            KeyboardServices = keyboardServices;
            LoadedCommand = new RelayCommand(Loaded);
            UnloadedCommand = new RelayCommand(Unloaded);
            EnterPressedCommand = new RelayCommand(ShowWorkCard);
            GoToLastOrderCommand = new RelayCommand(() =>
            {
                // Puts the last order number in the text box, then takes the same path as Enter.
                OrderText = LastOrderNumber;
                ShowWorkCard();
            });
            SelectOrdersCommand = new AsyncRelayCommand(SelectOrders);
        }

        public IKeyboardServices KeyboardServices { get; }
        public ICommand LoadedCommand { get; }
        public ICommand UnloadedCommand { get; }
        public ICommand EnterPressedCommand { get; }
        public ICommand GoToLastOrderCommand { get; }
        public ICommand SelectOrdersCommand { get; }

        private void ShowWorkCard()
        {
            // OpenWorkCard uses whatever order the repository holds after this lookup, and does
            // nothing when it holds none.
            GetOrderByText(OrderText);
            OpenWorkCard();
        }

        private void OpenWorkCard()
        {
            if (OrderRepository.SelectedOrder == null) return;
            // Item1 says whether the order may be worked on; when false, Item2 is the message
            // shown and the view stays.
            var status = _orderService.CheckOrderStatus(OrderRepository.SelectedOrder.ID);
            if (!status.Item1)
            {
                _dialogService.ShowMessage(status.Item2);
                return;
            }

            // The keyboard is closed only when the work card actually opens.
            KeyboardServices.CloseKeyboard();
            _navigationService.SetViewCommand.Execute("WorkCardView");
        }

        private async Task SelectOrders()
        {
            await SelectOrdersFromList();
            // With no order selected after the list, nothing happens; otherwise ReturnCommand
            // first goes back from the list, then the work card opens.
            if (OrderRepository.SelectedOrder == null) return;
            _navigationService.ReturnCommand.Execute(null);
            OpenWorkCard();
        }
    }
}
