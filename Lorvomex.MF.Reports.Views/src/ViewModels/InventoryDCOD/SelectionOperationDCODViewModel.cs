/*
 * Shows the order and serial number picked elsewhere and opens one of four inventory operations
 * for that serial. On load it reads the selected serial id from IOrderRepository, then fetches the
 * serial information and its order through IOrderBomServices. Navigate hands the loaded
 * NumberSerial to the chosen operation's view model, taken from the Ioc container, and then asks
 * INavigationService to switch to that operation's view.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Interface.ILocator;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Models.Order;
using Lorvomex.MF.Reports.Views.Views.InventoryDCOD;
using System;
using System.Windows;
using System.Windows.Input;

namespace Lorvomex.MF.Reports.Views.ViewModels.InventoryDCOD
{
    public class SelectionOperationDCODViewModel : ObservableObject
    {
        #region Service
        /// <summary>
        /// Only its SelectedNumberSerialId is read, in Loaded.
        /// </summary>
        private readonly IOrderRepository _orderRepository;
        private readonly IOrderBomServices _orderBomServices;
        private readonly INavigationService _navigationService;


        #endregion
        #region Views

        public SelectionOperationDCODView View;

        #endregion

        #region Commands

        public ICommand LoadedCommand { get; set; }
        public ICommand UnloadedCommand { get; set; }

        public ICommand NavigateCommand { get; set; }

        #endregion
        #region Properties

        private NumberSerial _numberSerial;
        /// <summary>
        /// Navigate requires it; Loaded sets it from the selected id.
        /// </summary>
        public NumberSerial NumberSerial
        {
            get => _numberSerial;
            set { _numberSerial = value; OnPropertyChanged(nameof(NumberSerial)); }
        }

        private OrderDCOD _order;
        public OrderDCOD Order
        {
            get => _order;
            set { _order = value; OnPropertyChanged(nameof(Order)); }
        }


        #endregion
        #region Enum
        public ILanguageManager LanguageManager { get; }
        #endregion

        #region Constructor
        public SelectionOperationDCODViewModel(IOrderRepository orderRepository, IOrderBomServices orderBomServices, ILanguageManager languageManager, INavigationService navigationService)
        {
            _orderRepository = orderRepository;
            _orderBomServices = orderBomServices;
            _navigationService = navigationService;
            LanguageManager = languageManager;


            LoadedCommand = new RelayCommand(Loaded);
            UnloadedCommand = new RelayCommand(Unloaded);
            NavigateCommand = new RelayCommand<object>(Navigate);
        }
        #endregion


        #region Private Methods
        private void Loaded()
        {
            // Nothing is loaded without a selected serial number id. When the id has no serial
            // information, the previous order and serial are cleared, so no operation opens on them.
            if (_orderRepository.SelectedNumberSerialId != null)
            {
                // Order is looked up by the serial's IdOrder, so a found serial always brings its
                // order with it.
                var info = _orderBomServices.GetInfoNumberSerial(_orderRepository.SelectedNumberSerialId.Value);
                if (info != null)
                {

                    Order = _orderBomServices.GetOrderInfo(info.IdOrder);
                    NumberSerial = info;
                }
                else
                {
                    Order = null;
                    NumberSerial = null;
                }
            }
        }
        private void Unloaded()
        {

        }

        /// <summary>
        /// The command argument names the operation, and each name maps to a view model and a
        /// separate view key; an unknown name, or no serial loaded, does nothing.
        /// </summary>
        private void Navigate(object arg)
        {
            // Without a loaded serial no operation opens, so a serial id with no information
            // blocks all four targets.
            if (arg != null && NumberSerial != null)
            {
                var str = arg as string;
                if (str != null)
                {
                    // Each block gets its view model from the Ioc container, which throws when the
                    // type is not registered. It sets NumberSerial on that view model and only
                    // then runs the switch command, so the target already holds the serial when
                    // the switch happens.
                    if (str == "InventoryIncomeView")
                    {
                        IncomeInventoryViewModel incomeInventoryViewModel = Ioc.Default.GetRequiredService<IncomeInventoryViewModel>();
                        incomeInventoryViewModel.NumberSerial = NumberSerial;
                        _navigationService.SetViewCommand.Execute("IncomeInventoryView");
                    }

                    // The names are distinct, so at most one block runs even though the blocks are
                    // not chained with else.
                    if (str == "InventoryIssueView")
                    {
                        IssueInventoryViewModel issueInventoryViewModel = Ioc.Default.GetRequiredService<IssueInventoryViewModel>();
                        issueInventoryViewModel.NumberSerial = NumberSerial;
                        _navigationService.SetViewCommand.Execute("IssueInventoryView");
                    }

                    // The argument name and the view key differ here: "IssueCorrectionView" opens
                    // "IssueCorrectionInventoryView".
                    if (str == "IssueCorrectionView")
                    {
                        IssueCorrectionInventoryViewModel issueCorrectionInventoryViewModel = Ioc.Default.GetRequiredService<IssueCorrectionInventoryViewModel>();
                        issueCorrectionInventoryViewModel.NumberSerial = NumberSerial;
                        _navigationService.SetViewCommand.Execute("IssueCorrectionInventoryView");
                    }

                    // "InventoryIncomeCorrectionView" opens the view key
                    // "IncomeCorrectionInventoryView".
                    if (str == "InventoryIncomeCorrectionView")
                    {
                        IncomeCorrectionInventoryViewModel incomeCorrectionInventoryViewModel = Ioc.Default.GetRequiredService<IncomeCorrectionInventoryViewModel>();
                        incomeCorrectionInventoryViewModel.NumberSerial = NumberSerial;
                        _navigationService.SetViewCommand.Execute("IncomeCorrectionInventoryView");
                    }
                }
            }
        }
        #endregion
    }
}
