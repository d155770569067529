/*
 * Backs the income correction screen: the user picks an existing inventory document, enters a
 * quantity in either of two units, and a correction document is made through the BOM service off
 * the UI thread. Loaded reloads the selected order with its dependencies. Orders with traceability
 * or delivery number reservation are sent to the serial-number choice view in correction mode
 * instead. The two quantity properties keep each other in step through the products repository's
 * converter, and document creation uses the base-unit decimal. The _goToDocumentCorrection flag
 * keeps SelectedDocument across the trip to the document selection view and back.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Sage.PL.Reports.Keyboard.Interfaces;
using Lorvomex.MF.Reports.Common;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Common.Navigation;
using Lorvomex.MF.Reports.Interface.IDialogBox;
using Lorvomex.MF.Reports.Interface.ILocator;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Interface.IViewModel;
using Lorvomex.MF.Reports.Models;
using Lorvomex.MF.Reports.Models.DialogBox;
using Lorvomex.MF.Reports.Models.Document;
using Lorvomex.MF.Reports.Models.Utils;
using Lorvomex.MF.Reports.Views.ViewModels.InventoryDCOD;
using Lorvomex.MF.Reports.Views.Views.Inventory;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Lorvomex.MF.Reports.Views.ViewModels.Inventory
{
    public class IncomeCorrectionInventoryViewModel : ObservableObject
    {
        public INumericKeyboardServices NumericKeyboardServices { get; }
        public IOrderRepository OrderRepository { get; }
        public ILanguageManager LanguageManager { get; }
        public IBomService BomService { get; }

        private readonly INavigationService _navigationService;
        private readonly IOrderService _orderService;
        private readonly IDialogService _dialogService;
        private readonly IProductsRepository _productsRepository;

        /// <summary>
        /// BeforeLoaded and AfterLoaded receive this view model; AfterCreateDocument receives the
        /// list returned with the new document.
        /// </summary>
        public delegate void IncomeCorrectionViewDelegate(object arg);

        public IncomeCorrectionInventoryView View;

        public IncomeCorrectionInventoryViewModel(
            IOrderRepository orderRepository,
            ILanguageManager languageManager,
            INumericKeyboardServices numericKeyboardServices,
            IBomService bomService,
            INavigationService navigationService,
            IOrderService orderService,
            IDialogService dialogService,
            IProductsRepository productsRepository)
        {
            OrderRepository = orderRepository;
            LanguageManager = languageManager;
            NumericKeyboardServices = numericKeyboardServices;
            BomService = bomService;

            _navigationService = navigationService;
            _orderService = orderService;
            _dialogService = dialogService;
            _productsRepository = productsRepository;

            LoadedCommand = new RelayCommand(Loaded);
            UnloadedCommand = new RelayCommand(Unloaded);
            MakeInventoryDocCommand = new AsyncRelayCommand(MakeIncomeInventoryDocument);
            SelectionViewCommand = new RelayCommand(SelectDocumentToCorrection);

            // The hooks start unset, and every call to them uses ?. so unset hooks are skipped.
            AfterCreateDocument = null;
            BeforeLoaded = null;
            AfterLoaded = null;
        }

        public ICommand LoadedCommand { get; set; }
        public ICommand UnloadedCommand { get; set; }
        public ICommand MakeInventoryDocCommand { get; set; }
        public ICommand SelectionViewCommand { get; set; }

        public IncomeCorrectionViewDelegate AfterCreateDocument { get; set; }
        public IncomeCorrectionViewDelegate BeforeLoaded { get; set; }
        public IncomeCorrectionViewDelegate AfterLoaded { get; set; }

        private void Loaded()
        {
            BeforeLoaded?.Invoke(this);
            // SelectedOrder must already be set when the screen loads, since its ID is read here,
            // and the reloaded order is then read without a null check.
            OrderRepository.SelectedOrder = _orderService.GetOrderWithAllDependencies(OrderRepository.SelectedOrder.ID);


            if (OrderRepository.SelectedOrder.Traceability || OrderRepository.SelectedOrder.ReservationOfOrderDeliveryNumber)
            {
                // The resolved view model is flagged as a correction before the switch to its
                // view. In this branch the progress bar and quantity are not reset and AfterLoaded
                // is not raised.
                var incomeChoiceVM = Ioc.Default.GetRequiredService<IncomeChoiceSnViewModel>();
                incomeChoiceVM.IsCorrectionView = true;
                _navigationService.SetViewCommand.Execute("IncomeChoiceSnView");
            }
            else
            {
                ProgressBarVisibility = Visibility.Collapsed;
                // Setting the empty string through the setter also zeroes _incomeQuantity and
                // empties the selected-unit text, because "" does not parse.
                IncomeQuantity = string.Empty;
                AfterLoaded?.Invoke(this);
            }

        }

        /// <summary>
        /// Set only by SelectDocumentToCorrection. It lets the one unload caused by leaving for the
        /// selection view keep the chosen document, and every unload resets it, so any other unload
        /// clears the selection.
        /// </summary>
        private bool _goToDocumentCorrection = false;
        private void Unloaded()
        {
            if (!_goToDocumentCorrection) SelectedDocument = null;
            _goToDocumentCorrection = false;
        }

        private async Task MakeIncomeInventoryDocument()
        {
            // Reset before validation, so a rejected or cancelled attempt leaves no stale info
            // from the previous document.
            LastDocumentInfo = new List<object>();
            if (SelectedDocument == null)
            {
                _dialogService.ShowMessage(new DialogParams()
                {
                    DialogButtons = DialogButtons.ButtonBarButtonOk,
                    FadeOptions = new Models.DialogBox.FadeOptions() { FadeTime = 2 },
                    YesButtonText = "Ok",
                    Text = LanguageManager.CommonManager.TheDocumentToBeCorrectedHasNotBeenSelected ?? string.Empty
                });
                return;
            }
            // Only an empty quantity text is rejected here. Text typed into IncomeQuantity that
            // doesn't parse is kept as typed while _incomeQuantity stays 0.
            if (string.IsNullOrEmpty(_incomeQuantityString))
            {
                _dialogService.ShowMessage(new DialogParams()
                {
                    DialogButtons = DialogButtons.ButtonBarButtonOk,
                    YesButtonText = "Ok",
                    Text = LanguageManager.CommonManager.EnterTheQuantity ?? string.Empty
                });
                return;
            }
            // Only Cancel stops here; any other dialog result goes on.
            if (_dialogService.ShowDialog(new DialogParams()
            {
                DialogButtons = DialogButtons.ButtonBarButtonOkCancel,
                Text = LanguageManager.CommonManager.WantToCreateDocument
            }) == DialogResult.Cancel)
                return;

            ProgressBarText = LanguageManager.CommonManager.TheDocumentIsBeingIssued ?? string.Empty;
            ProgressBarVisibility = Visibility.Visible;

            var shellViewModel = Ioc.Default.GetRequiredService<IShellViewModel>();

            // Navigation and logout are turned off while the document is made and turned back on
            // after the await.
            shellViewModel.NaviagtionButtonsEnabled = false;
            shellViewModel.IsLogoutEnabled = false;

            // The service runs on a pool thread, and the await returns to the UI thread for the
            // property updates below. Item1 holds the outcome and user message, and Item2 holds
            // the document info.
            var result = await Task.Run(() =>
                BomService.MakeInventoryDocument(new MakeInventoryDocumentParam(StockDocKind.InventoryIncomeCorrection, _incomeQuantity, SelectedDocument)));

            shellViewModel.NaviagtionButtonsEnabled = true;
            shellViewModel.IsLogoutEnabled = true;

            ProgressBarVisibility = Visibility.Collapsed;

            // The service's message is shown whether the document was made or not.
            _dialogService.ShowMessage(result.Item1.MessageToUser);
            if (result.Item1.IsSuccess)
            {
                LastDocumentInfo = result.Item2;
                AfterCreateDocument?.Invoke(LastDocumentInfo);
                SelectedDocument = null;
            }
            // Produced quantity is refreshed after every attempt that reached the service, success
            // or not.
            _orderService.SetQtyProduced(OrderRepository.SelectedOrder);
            // Unloaded then Loaded resets the screen: with the flag false the document selection
            // is cleared, the order is reloaded, and traced orders are redirected again.
            Unloaded();
            Loaded();
        }

        private void SelectDocumentToCorrection()
        {
            // Both quantities end as "0" with _incomeQuantity 0, because 0 times or divided by any
            // nonzero converter is 0.
            IncomeQuantitySelected = "0";
            IncomeQuantity = "0";
            // Set before switching, so the Unloaded that runs on leaving keeps SelectedDocument
            // for the return.
            _goToDocumentCorrection = true;
            _navigationService.SetViewCommand.Execute("IncomeDocumentToCorrectSelectionView");
        }

        public InventoryDocumentDTO SelectedDocument
        {
            get => _selectedDocument;
            set
            {
                _selectedDocument = value;
                OnPropertyChanged("SelectedDocument");
            }
        }

        public List<object> LastDocumentInfo { get; set; }

        public Visibility ProgressBarVisibility
        {
            get => _progressBarVisibility;
            set
            {
                _progressBarVisibility = value;
                OnPropertyChanged("ProgressBarVisibility");
            }
        }

        public string ProgressBarText
        {
            get => _progressBarText;
            set
            {
                _progressBarText = value;
                OnPropertyChanged("ProgressBarText");
            }
        }

        /// <summary>
        /// The unit label and converter come from the order's receipt unit and product view. Each
        /// ?. passes null on when a link in the chain is missing.
        /// </summary>
        public string IncomeQuantitySelectedUoM => _productsRepository.GetSelectedUoM(
            OrderRepository?.SelectedOrder?.Receipt?.UoMSelected,
            OrderRepository?.SelectedOrder?.ProductView);

        public decimal IncomeQuantitySelectedConverter => _productsRepository.GetSelectedUoMConverter(
            OrderRepository?.SelectedOrder?.Receipt?.UoMSelected,
            OrderRepository?.SelectedOrder?.ProductView);

        /// <summary>
        /// Unlike the two members above, this one reads SelectedOrder without a null check.
        /// </summary>
        public string IncomeQuantityUoM => OrderRepository.SelectedOrder.ItemUoM;

        public string IncomeQuantitySelected
        {
            get => _incomeQuantitySelectedString;
            set
            {
                // Whitespace is removed and '.' becomes ','; the comma parses as the decimal
                // separator whatever the culture.
                value = Regex.Replace(value, @"\s+", "");
                value = value.Replace('.', ',');
                _incomeQuantitySelectedString = value;
                // Every comma is treated as the decimal point, so group separators don't work: "1
                // 000,5" parses because spaces are stripped, but "1,000.5" becomes "1.000.5" and
                // fails.
                if (decimal.TryParse(_incomeQuantitySelectedString.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out var valueParsed))
                {
                    // Example with converter 2.5: "1.2" becomes "1,2", parses as 1.2, and 1.2 ×
                    // 2.5 = 3.00 rounds to four places; G29 drops the trailing zeros, so
                    // IncomeQuantity shows "3" and _incomeQuantity is 3.
                    _incomeQuantityString = Math.Round(valueParsed * IncomeQuantitySelectedConverter, 4).ToString("G29").Replace('.', ',');
                    _incomeQuantity = Math.Round(valueParsed * IncomeQuantitySelectedConverter, 4);
                }
                else
                {
                    // Text that doesn't parse stays shown in this box while the base quantity is
                    // emptied.
                    _incomeQuantityString = "";
                    _incomeQuantity = 0;
                }
                OnPropertyChanged("IncomeQuantitySelected");
                OnPropertyChanged("IncomeQuantity");
            }
        }

        public string IncomeQuantity
        {
            get => _incomeQuantityString;
            set
            {
                value = Regex.Replace(value, @"\s+", "");
                value = value.Replace('.', ',');
                _incomeQuantityString = value;

                // Reverse direction: with converter 2.5, "3" gives 3 / 2.5 = 1.2, shown as "1,2".
                // A converter of 0 makes the division throw.
                if (decimal.TryParse(_incomeQuantityString.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out var valueParsed))
                {
                    _incomeQuantity = valueParsed;
                    // Only the display text is rounded; _incomeQuantity keeps the full parsed
                    // value sent to the service.
                    _incomeQuantitySelectedString = Math.Round(valueParsed / IncomeQuantitySelectedConverter, 4).ToString("G29").Replace('.', ',');
                }
                else
                {
                    _incomeQuantity = 0;
                    _incomeQuantitySelectedString = "";
                }

                // Both notifications are raised so the two boxes refresh together after either one
                // changes.
                OnPropertyChanged("IncomeQuantity");
                OnPropertyChanged("IncomeQuantitySelected");
            }
        }

        #region Properties        
        private InventoryDocumentDTO _selectedDocument;
        private string _incomeQuantitySelectedString;
        private decimal _incomeQuantity;
        private string _incomeQuantityString;
        private Visibility _progressBarVisibility;
        private string _progressBarText;
        #endregion
    }
}
