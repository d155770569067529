/*
 * Drives the order lookup screen from which BOM and inventory views are opened. It resolves the
 * order typed or picked, lets the user move to a view only with that view's permission, and can
 * finish the selected order after a chain of checks. Loaded puts a finish-order button on the
 * shell's top bar for users allowed to finish orders, and Unloaded takes it down only if it is
 * still that button. Navigate and EnterPressed both run the base lookup on OrderText first, so the
 * repository's selected order matches the latest text. FinishOrder works on that selected order
 * and clears it once the status change succeeds.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Sage.PL.Reports.Keyboard.Interfaces;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Common.Navigation;
using Lorvomex.MF.Reports.Interface.IDialogBox;
using Lorvomex.MF.Reports.Interface.ILocator;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Interface.IViewModel;
using Lorvomex.MF.Reports.Models.DialogBox;
using Lorvomex.MF.Reports.Models.Utils;
using Lorvomex.MF.Reports.Views.BaseViewModels;
using Lorvomex.MF.Reports.Views.Views.Inventory;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Lorvomex.MF.Reports.Views.ViewModels.Inventory
{
    /// <summary>
    /// The order lookup itself (GetOrderByText, SelectOrdersFromList, LastOrderNumber, OrderText)
    /// comes from GetOrderViewModelBase; this class adds the finish workflow and guarded navigation
    /// on top of it.
    /// </summary>
    public class GetOrderBomViewModel : GetOrderViewModelBase
    {
        private readonly IUserRepository _userRepository;       
        private readonly IOrderRepository _orderRepository;
        private readonly INavigationService _navigationService;
        private readonly IDialogService _dialogService;
        private readonly IOrderService _orderService;
        private readonly ISettingsService _settingsService;
        public GetOrderBomView View;
        public IKeyboardServices KeyboardServices { get; }
        public GetOrderBomViewModel(IUserRepository userRepository,
            IDialogService dialogService,
            ISettingsService settingsService,
            ICleanerService cleanerService,
            IOrderService orderService,
            INavigationService navigationService,
            IReportServices reportServices,
            INumericKeyboardServices numericKeyboardServices,
            IKeyboardServices keyboardServices,
            IOrderRepository orderRepository,
            ILanguageManager languageManager): base(cleanerService, orderService, navigationService, reportServices, numericKeyboardServices, keyboardServices, orderRepository, languageManager, userRepository)
        {
            KeyboardServices = keyboardServices;
            _orderRepository = orderRepository;
            _navigationService = navigationService;
            _orderService = orderService;
            _userRepository = userRepository;
            _dialogService = dialogService;
            _settingsService = settingsService;

            // Each command is created once here. Unloaded compares the top-bar button's command
            // with FinishOrderCommand by reference, so this instance must not be replaced while
            // the button is shown.
            LoadedCommand = new RelayCommand(Loaded);
            UnloadedCommand = new RelayCommand(Unloaded);
            GoToLastOrderCommand = new RelayCommand(GoToLastOrder);
            NavigateCommand = new RelayCommand<object>(Navigate);
            SelectOrdersCommand = new AsyncRelayCommand(SelectOrders);            
            FinishOrderCommand = new RelayCommand(FinishOrder);
            EnterPressedCommand = new RelayCommand(EnterPressed);
        }

        public ICommand LoadedCommand { get; set; }
        public ICommand UnloadedCommand { get; set; }
        public ICommand GoToLastOrderCommand { get; set; }
        public ICommand NavigateCommand { get; set; }
        public ICommand SelectOrdersCommand { get; set; }
        public ICommand FinishOrderCommand { get; set; }
        public ICommand EnterPressedCommand { get; set; }

        private void Loaded()
        {
            // Without the FinishOrder permission the top bar is left as it was and only the base
            // loading runs.
            if (_userRepository.IsPermitted(d => d.FinishOrder, false))   
            {
                var shellViewModel = Ioc.Default.GetService<IShellViewModel>();
               
                shellViewModel.ExtraButtonOnTopBar = new ButtonDescription()
                {
                    Caption = "Zakończ zlecenie",
                    Visibility = Visibility.Visible,
                    Command = FinishOrderCommand,                    
                    VectorIconPath = "M18,8A2,2 0 0,1 20,10V20A2,2 0 0,1 18,22H6C4.89,22 4,21.1 4,20V10A2,2 0 0,1 6,8H15V6A3,3 0 0,0 12,3A3,3 0 0,0 9,6H7A5,5 0 0,1 12,1A5,5 0 0,1 17,6V8H18M12,17A2,2 0 0,0 14,15A2,2 0 0,0 12,13A2,2 0 0,0 10,15A2,2 0 0,0 12,17Z"
                };
            }
            
            // The base loading runs after the button is placed.
            base.Loaded();
        }
        private void Unloaded() 
        {            
            base.Unloaded();
            // The finish button leaves with this screen (Return, Home, the order list); a button
            // the next screen has already put on the top bar stays.
            var shellViewModel = Ioc.Default.GetService<IShellViewModel>();
            if (shellViewModel.ExtraButtonOnTopBar?.Command == FinishOrderCommand)
                shellViewModel.ExtraButtonOnTopBar = null;
        }
        private void GoToLastOrder()
        {
            // The last number goes into OrderText before the lookup, so the box shows the order
            // that was searched.
            OrderText = LastOrderNumber;
            GetOrderByText(OrderText);
        }
        private void Navigate(object x)
        {
            // A number that was typed but not confirmed with Enter is looked up first, so the
            // SelectedOrder check below sees it.
            EnterPressed();
            string viewName = x as string;
            // A non-string parameter or no selected order ends the call silently, with no message.
            if (viewName != null && _orderRepository.SelectedOrder != null)
            {
                if (IsPermitted(viewName))
                {
                    try
                    {
                        var shellViewModel = Ioc.Default.GetService<IShellViewModel>();
                        
                        // The top-bar button is cleared before the switch so the finish button
                        // does not carry over to the target view.
                        shellViewModel.ExtraButtonOnTopBar = null;
                        _navigationService.SelectedView = Application.Current.Resources[viewName] as NavigationDataTemplate;
                        KeyboardServices.CloseKeyboard();
                    }
                    catch (Exception)
                    {
                        // Any exception from the lookup, the view switch or closing the keyboard
                        // ends up here and shows a message that fades after 3.
                        _dialogService.ShowMessage(new DialogParams()
                        {
                            DialogButtons = DialogButtons.ButtonBarButtonOk,
                            FadeOptions = new Models.DialogBox.FadeOptions() { FadeTime = 3 },
                            Text = LanguageManager.CommonManager.ThereIsNoViewWithThatName ?? string.Empty,
                            YesButtonText = "Ok"
                        });
                    }
                }
            }
        }        

        private async Task SelectOrders()
        {            
            await SelectOrdersFromList();
            // After a pick from the list, the screen goes back through ReturnCommand only if an
            // order ended up selected; otherwise it stays on the list.
            if (OrderRepository.SelectedOrder != null) _navigationService.ReturnCommand.Execute(null);
            await Task.CompletedTask;
        }
        
        /// <summary>
        /// Each guard below shows a message and returns, in this order: permission, a selected
        /// order, a started order, the optional incoming-document check, the optional
        /// finished-or-started-job check, and user confirmation. Only then is the status changed.
        /// </summary>
        private void FinishOrder()
        {
            if (_userRepository.IsPermitted(d => d.FinishOrder, true))
            {
                if (OrderRepository.SelectedOrder == null)
                {
                    _dialogService.ShowMessage(LanguageManager.CommonManager.NoOrderSelected ?? string.Empty);
                    return;
                }
                // A null status becomes the default 0, so an order whose status can't be read is
                // treated as not started.
                var orderStatus = _orderService.GetOrderStatus(OrderRepository.SelectedOrder.ID).GetValueOrDefault();
                if (orderStatus == 0) //ZLECENIE NIE ROZPOCZĘTE
                {
                    _dialogService.ShowMessage(LanguageManager.CommonManager.AJobThatHasNotBeenStartedCannotBeCompleted ?? string.Empty);
                    return;
                }
                var checkIncomDocExists = _settingsService.GetProductionSetting(Common.Defs.ParametersCheckIncomDocExists);
                bool readCheckIncomDocExists = false;
                // The check is on only when the setting exists and its value is exactly "1"; a
                // missing setting or any other value skips it.
                if (checkIncomDocExists?.Value == "1")
                {
                    readCheckIncomDocExists = true;
                }
                if (readCheckIncomDocExists)
                {
                    var checkIncomDocResult = _orderService.CheckIncomDocExists(OrderRepository.SelectedOrder.ID);
                    // Item1 true blocks finishing, and Item2 carries the message shown to the
                    // user.
                    if (checkIncomDocResult.Item1)
                    {
                        _dialogService.ShowMessage(checkIncomDocResult.Item2);
                        return;
                    }
                }
                var checkFinishedStartedJob = _settingsService.GetProductionSetting(Common.Defs.ParametersCheckFinishedStartedJob);
                bool readCheckFinishedStartedJob = false;
                // Turned on the same way as the incoming-document check: only the value "1"
                // enables it.
                if (checkFinishedStartedJob?.Value == "1")
                {
                    readCheckFinishedStartedJob = true;
                }
                if (readCheckFinishedStartedJob)
                {
                    var finishedStartedJobResult = _orderService.CheckFinishedStartedJobExist(OrderRepository.SelectedOrder.ID);
                    if (finishedStartedJobResult.Item1)
                    {
                        _dialogService.ShowMessage(finishedStartedJobResult.Item2);
                        return;
                    }
                }
                var result = _dialogService.ShowDialog(new DialogParams
                {
                    Text = LanguageManager.CommonManager.DoYouWantToFinishTheOrder ?? string.Empty,
                    DialogButtons = DialogButtons.ButtonBarButtonOkCancel
                });
                // Cancel or any result other than OK leaves the order unchanged, with no message.
                if (result == DialogResult.OK)
                {
                    if (_orderService.ChangeOrderStatus(_orderRepository.SelectedOrder.ID, Models.OrderStatus.Finished))
                    {
                        _dialogService.ShowMessage(LanguageManager.CommonManager.TheOrderHasBeenCompleted ?? string.Empty);
                        // On success the selection and the text box are cleared, so the screen no
                        // longer points at the finished order.
                        _orderRepository.SelectedOrder = null;
                        OrderText = "";
                    }                        
                    else
                        _dialogService.ShowMessage(LanguageManager.CommonManager.ThereWasProblemTryingToChangeTheStatusOfTheOrder ?? string.Empty);
                }
            }
        }        

        /// <summary>
        /// Public so it can be called from outside; Navigate also calls it before switching views.
        /// </summary>
        public void EnterPressed()
        {
            GetOrderByText(OrderText);
        }

        /// <summary>
        /// Maps view resource keys to the permission each one needs. InventoryIncomeView and
        /// SerialNumberToPrintSelectionView are always allowed, and any name not listed returns
        /// false, so Navigate does nothing for it.
        /// </summary>
        private bool IsPermitted(string viewName)
        {
            switch (viewName)
            {
                case "BomTableView":
                    return _userRepository.IsPermitted(c => c.BomTable, true);
                
                case "InventoryIncomeView":
                    return true;
                case "InventoryIssueView":
                    return _userRepository.IsPermitted(c => c.InventoryIssue, true);
                case "IssueCorrectionView":
                    return _userRepository.IsPermitted(c => c.InventoryIssueCorrection, true);
                case "InventoryTrashView":
                    return _userRepository.IsPermitted(c => c.InventoryIncomeCorrection, true);
                case "InventoryIncomeCorrectionView":
                    return _userRepository.IsPermitted(c => c.InventoryIncomeCorrection, true);
                case "SerialNumberToPrintSelectionView":
                    return true;
            }
            return false;
        }
    }
}
