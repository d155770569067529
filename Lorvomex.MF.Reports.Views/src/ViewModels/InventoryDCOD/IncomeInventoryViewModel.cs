/*
 * Drives the screen for booking a production income against one serial or lot number of the
 * selected order. On load it fetches the order, the sites that hold its item, the order's
 * destination site and the number's planned and made quantities, then fills the bound properties
 * and opens the numeric keyboard; unloading clears them. MakeInventoryDoc checks the entered
 * quantity against the number and optional production settings, creates the income document,
 * offers label printing and reloads by calling Unloaded then Loaded. FinishOrder closes the
 * repository's selected order after status and setting-driven checks. View and NumberSerial must
 * be set before the Loaded command runs, because loading reads both.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Sage.PL.Reports.Keyboard.Interfaces;
using Sage.PL.Reports.Services.Interfaces.Printing;
using Lorvomex.MF.Reports.Common;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Interface.IDialogBox;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.ILocator;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Interface.IViewModel;
using Lorvomex.MF.Reports.Models;
using Lorvomex.MF.Reports.Models.DialogBox;
using Lorvomex.MF.Reports.Models.Document;
using Lorvomex.MF.Reports.Models.Order;
using Lorvomex.MF.Reports.Models.Site;
using Lorvomex.MF.Reports.Models.Utils;
using Lorvomex.MF.Reports.Models.User;
using Lorvomex.MF.Reports.Views.Views.InventoryDCOD;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace Lorvomex.MF.Reports.Views.ViewModels.InventoryDCOD
{
    public class IncomeInventoryViewModel : ObservableObject
    {
        private readonly IOrderRepository _orderRepository;
        private readonly IUserRepository _userRepository;
        private readonly IDialogService _dialogService;
        private readonly INavigationService _navigationService;
        private readonly INumericKeyboardServices _numericKeyboardServices;
        private readonly IOrderBomServices _orderBomServices;
        private readonly IInventoryService _inventoryService;
        private readonly IUserPermissionService _userPermissionService;
        private readonly IDocumentService _documentService;
        private readonly IProductLabelPrintingService _productLabelPrintingService;
        private readonly ISettingsService _settingsService;
        private readonly IViewsLocator _views;
        private readonly IOrderService _orderService;
        /// <summary>
        /// The view is read directly by SetConfigurationView and the keyboard helpers for its grid
        /// size and quantity text box, so it must be assigned before the Loaded command fires.
        /// </summary>
        public IncomeInventoryView View;

        public ILanguageManager LanguageManager { get; }

        public IncomeInventoryViewModel(
            IOrderRepository orderRepository,
            IUserRepository userRepository,
            IDialogService dialogService,
            INavigationService navigationService,
            ILanguageManager languageManager,
            INumericKeyboardServices numericKeyboardServices,
            IOrderBomServices orderBomServices,
            IInventoryService inventoryService,
            IUserPermissionService userPermissionService,
            IDocumentService documentService,
            IProductLabelPrintingService productLabelPrintingService,
            ISettingsService settingsService,
            IViewsLocator views,
            IOrderService orderService)
        {
            _orderRepository = orderRepository;
            _userRepository = userRepository;
            _dialogService = dialogService;
            _navigationService = navigationService;
            LanguageManager = languageManager;
            _numericKeyboardServices = numericKeyboardServices;
            _orderBomServices = orderBomServices;
            _inventoryService = inventoryService;
            _userPermissionService = userPermissionService;
            _documentService = documentService;
            _productLabelPrintingService = productLabelPrintingService;
            _settingsService = settingsService;
            _views = views;
            // Commands are built once here and bound by the view. ChooseProductLabel is the only
            // asynchronous one, and the two generic commands pass the binding's parameter through
            // unchanged.
            LoadedCommand = new RelayCommand(Loaded);
            UnloadedCommand = new RelayCommand(Unloaded);
            MakeInventoryDocCommand = new RelayCommand(MakeInventoryDoc);
            SelectionSiteCommand = new RelayCommand(SelectionSite);
            SelectBomSiteCommand = new RelayCommand<object>(SelectBomSite);
            ShowKeyboardCommand = new RelayCommand<object>(ShowKeyboard);
            ChooseProductLabelCommand = new AsyncRelayCommand(ChooseProductLabel);
            ShowProductLabelCommand = new RelayCommand(ShowProductLabel);
            FinishOrderCommand = new RelayCommand(FinishOrder);

            // Both hooks start empty and are invoked with the null-conditional operator, so a
            // caller may leave them unset. The before hook receives the new document and may
            // change it before it is sent.
            BeforeCreateDocumentDelegate = null;
            AfterCreateDocumentDelegate = null;
            _orderService = orderService;

        }

        public ICommand LoadedCommand { get; set; }
        public ICommand UnloadedCommand { get; set; }
        public ICommand MakeInventoryDocCommand { get; set; }
        public ICommand SelectionSiteCommand { get; set; }
        public ICommand SelectBomSiteCommand { get; set; }
        public ICommand ShowKeyboardCommand { get; set; }
        public ICommand ChooseProductLabelCommand { get; set; }
        public ICommand ShowProductLabelCommand { get; set; }
        public ICommand FinishOrderCommand { get; set; }
        /// <summary>
        /// Called with the document about to be created, after all quantity checks have passed and
        /// before the document service is asked to create it.
        /// </summary>
        public IncomeInventoryDCODBeforeCreateDocumentDelegate BeforeCreateDocumentDelegate { get; set; }
        /// <summary>
        /// Called with the document identifier returned by a successful creation, before the
        /// success message and label printing.
        /// </summary>
        public IncomeInventoryDCODAfterCreateDocumentDelegate AfterCreateDocumentDelegate { get; set; }
        /// <summary>
        /// Filled from the IoC container in SetConfigurationView. Unloaded checks it for null,
        /// since it stays unset until the first load.
        /// </summary>
        public IShellViewModel Shell { get; set; }

        /// <summary>
        /// Replaced with a fresh instance on every load and unload rather than cleared, so bindings
        /// always see a new object.
        /// </summary>
        private CollectionViewSource _bomSiteCollection { get; set; }
        public CollectionViewSource BomSiteCollection
        {
            get { return _bomSiteCollection; }
            set { _bomSiteCollection = value; OnPropertyChanged("BomSiteCollection"); }
        }

        /// <summary>
        /// Its IdNumber must be set before loading, because SetDataFromApi and SetConfigurationView
        /// read it to fetch fresh data. On a successful load the whole object is replaced by the
        /// service's copy.
        /// </summary>
        private NumberSerial _numberSerial;
        public NumberSerial NumberSerial
        {
            get { return _numberSerial; }
            set { _numberSerial = value; OnPropertyChanged("NumberSerial"); }
        }

        /// <summary>
        /// Only ever set to false in the shown code, except in ChooseProductLabel, which shows it
        /// while product labels load.
        /// </summary>
        private Boolean _progressBarVisibility;
        public Boolean ProgressBarVisibility
        {
            get { return _progressBarVisibility; }
            set { _progressBarVisibility = value; OnPropertyChanged("ProgressBarVisibility"); }
        }

        private string _progressBarText;
        public string ProgressBarText
        {
            get { return _progressBarText; }
            set { _progressBarText = value; OnPropertyChanged("ProgressBarText"); }
        }

        /// <summary>
        /// Both sizes are computed once per load from the right-hand grid's ActualWidth and
        /// ActualHeight, so they reflect the grid's size at that moment.
        /// </summary>
        private Double _widthItemInRightList;
        public Double WidthItemInRightList
        {
            get { return _widthItemInRightList; }
            set { _widthItemInRightList = value; OnPropertyChanged("WidthItemInRightList"); }
        }

        private Double _heightItemInRightList;
        public Double HeightItemInRightList
        {
            get { return _heightItemInRightList; }
            set { _heightItemInRightList = value; OnPropertyChanged("HeightItemInRightList"); }
        }

        /// <summary>
        /// Flipped rather than set by both keyboard helpers, so it stays in step only while opening
        /// and closing alternate. SetConfigurationView resets it to false on each load.
        /// </summary>
        private Boolean _isInventoryAreaActive;
        public Boolean IsInventoryAreaActive
        {
            get { return _isInventoryAreaActive; }
            set { _isInventoryAreaActive = value; OnPropertyChanged("IsInventoryAreaActive"); }
        }

        private Boolean _isEnabledView;
        public Boolean IsEnabledView
        {
            get { return _isEnabledView; }
            set { _isEnabledView = value; OnPropertyChanged("IsEnabledView"); }
        }

        /// <summary>
        /// Kept as text because it is bound to the keyboard-driven text box. MakeInventoryDoc
        /// parses it only when the document is made.
        /// </summary>
        private String _incomeQuantity;
        public String IncomeQuantity
        {
            get { return _incomeQuantity; }
            set { _incomeQuantity = value; OnPropertyChanged("IncomeQuantity"); }
        }

        private String _incomeUoM;
        public String IncomeUoM
        {
            get { return _incomeUoM; }
            set { _incomeUoM = value; OnPropertyChanged("IncomeUoM"); }
        }

        /// <summary>
        /// Holds the order as loaded by the order BOM service. Checks against the order's planned
        /// quantity and its ID still use the repository's SelectedOrder instead.
        /// </summary>
        private OrderDCOD _selectedOrder;
        public OrderDCOD SelectedOrder
        {
            get { return _selectedOrder; }
            set { _selectedOrder = value; OnPropertyChanged("SelectedOrder"); }
        }

        /// <summary>
        /// Starts as the site matching the order's destination site ID and can be changed by
        /// SelectBomSite.
        /// </summary>
        private BomSite _selectedBomSite;
        public BomSite SelectedBomSite
        {
            get { return _selectedBomSite; }
            set { _selectedBomSite = value; OnPropertyChanged("SelectedBomSite"); }
        }



        /// <summary>
        /// The finish-order button is added only when the FinishOrder permission is granted, with
        /// false used when no value is found. Data is fetched first and then applied, and the back
        /// action always returns to the serial number choice view.
        /// </summary>
        private void Loaded()
        {
            if (_userRepository.IsPermitted<Boolean>(d => d.FinishOrder, false))
            {
                var shell = Ioc.Default.GetRequiredService<IShellViewModel>();
                shell.ExtraButtonOnTopBar = new ButtonDescription
                {
                    Caption = "Zakończ zlecenie",
                    Visibility = Visibility.Visible,
                    Command = FinishOrderCommand,
                    VectorIconPath = "M18,8A2,2 0 0,1 20,10V20A2,2 0 0,1 18,22H6C4.89,22 4,21.1 4,20V10A2,2 0 0,1 6,8H15V6A3,3 0 0,0 12,3A3,3 0 0,0 9,6H7A5,5 0 0,1 12,1A5,5 0 0,1 17,6V8H18M12,17A2,2 0 0,0 14,15A2,2 0 0,0 12,13A2,2 0 0,0 10,15A2,2 0 0,0 12,17Z"
                };
            }
            // SetDataFromApi never throws; on failure it returns a tuple with a message, which
            // SetConfigurationView shows and then disables the view.
            SetConfigurationView(SetDataFromApi());
            _navigationService.ReturnCommand = new RelayCommand(() =>
            {
                _navigationService.SetViewCommand.Execute("IncomeChoiceSnView");
            });
        }
        /// <summary>
        /// Also run right after a successful document creation and followed by Loaded, which
        /// rebuilds the screen from fresh data. The keyboard is closed only when it is open.
        /// </summary>
        private void Unloaded()
        {
            //Clear data
            BomSiteCollection = new CollectionViewSource();
            SelectedOrder = null;
            SelectedBomSite = null;
            if (_numericKeyboardServices.IsNumericKeyboardOpen) _numericKeyboardServices.Close();
            if (Shell != null) Shell.NavigationService.Title = String.Empty;
        }



        /// <summary>
        /// NumberSerial must already be non-null here, since its IdNumber is read before any null
        /// check. It is refreshed from the service so the checks below use current made and planned
        /// quantities.
        /// </summary>
        private void MakeInventoryDoc()
        {
            NumberSerial = _orderBomServices.GetInfoNumberSerial(NumberSerial.IdNumber);
            // The comma is swapped for a dot before parsing as invariant, so "2.5" and "2,5" both
            // parse as 2.5 whatever the culture's decimal separator. Nothing happens if the order,
            // destination site or number is missing or the quantity does not parse.
            if (SelectedOrder != null && SelectedBomSite != null && !String.IsNullOrEmpty(IncomeQuantity) && NumberSerial != null && Decimal.TryParse(IncomeQuantity.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out Decimal quantityToMake))
            {
                // For serial numbers the income must equal exactly the remaining quantity: with 10
                // planned and 4 made, only 6 is accepted and any other value shows the message.
                if(NumberSerial.IsNumberSeries && quantityToMake != NumberSerial.QtyPlanned- NumberSerial.QtyMaked)
                {
                    _dialogService.ShowMessage($"Ilość nie może być różna od {NumberSerial.QtyPlanned- NumberSerial.QtyMaked}");
                    return;
                }
                var newDocument = new DocumentIncome
                {
                    OrderId = SelectedOrder.Id,
                    Description = String.Empty,
                    OrderDocNumber = SelectedOrder.DocNumber,
                    IdItem = SelectedOrder.IdItem,
                    ItemName = SelectedOrder.ItemName,
                    ItemCode = SelectedOrder.ItemCode,
                    ItemUom = IncomeUoM,
                    IdDestSite = SelectedBomSite.Id,
                    SiteDestCode = SelectedBomSite.SiteCode,
                    SiteDestName = SelectedBomSite.SiteName,
                    IncomeQty = quantityToMake,
                };

                // ifLotSize
                var blockIncomeOfMoreThanPlannedForLotSize = _settingsService.GetProductionSetting(Defs.ParametersBlockIncomeOfMoreThanPlannedForLotSize);
                // Each setting is on only when its value is exactly "1"; a missing setting or any
                // other value leaves the check off.
                var compareIncomeQtyWithPlannedQty = _settingsService.GetProductionSetting(Defs.ParametersCompareIncomeQuantityWithPlannedQuantity);

                var blockIncomeOfMoreThanPlannedForLotSizeValue = false;
                if (blockIncomeOfMoreThanPlannedForLotSize?.Value == "1")
                    blockIncomeOfMoreThanPlannedForLotSizeValue = true;

                var compareIncomeQtyWithPlannedQtyValue = false;
                if (compareIncomeQtyWithPlannedQty?.Value == "1")
                    compareIncomeQtyWithPlannedQtyValue = true;

                // Applies only when lot numbers are enabled on the repository's selected order.
                // The made quantity is fetched again, with null counted as zero: with 10 planned
                // and 8 made, entering 3 gives 11 and is refused.
                if (blockIncomeOfMoreThanPlannedForLotSizeValue && _orderRepository.SelectedOrder?.EnableLotNumbers == true)
                {
                    decimal qty = _orderBomServices.GetInfoNumberSerial(NumberSerial.IdNumber)?.QtyMaked ?? Decimal.Zero;
                    if (qty + quantityToMake > NumberSerial.QtyPlanned)
                    {
                        _dialogService.ShowMessage("Ilość przekracza ilosć zaplanowaną dla partii zlecenia");
                        return;
                    }
                }

                // Adds the number's made quantity to the entry and compares the sum with the
                // planned quantity of the whole order, not of the number. For example, with 20
                // planned on the order, 15 made and 6 entered, the 21 is refused.
                if (compareIncomeQtyWithPlannedQtyValue)
                {
                    decimal currentIncomeMadeQty = _orderBomServices.GetInfoNumberSerial(NumberSerial.IdNumber)?.QtyMaked ?? Decimal.Zero;
                    decimal potentialIncomeQty = currentIncomeMadeQty + quantityToMake;
                    if (potentialIncomeQty > _orderRepository.SelectedOrder.QTYPlanned)
                    {
                        _dialogService.ShowMessage("Ilość przekracza ilosć zaplanowaną dla zlecenia");
                        return;
                    }
                }

                BeforeCreateDocumentDelegate?.Invoke(newDocument);
                // The buffer flag and country of origin are read just before creation. The country
                // is null when its setting is missing.
                bool canDocBuffor = _settingsService.CanDocBuffor(Defs.SETTINGS_MANUFACTURE_INCOMETOBUFOR);
                string countryOfOrigin = _settingsService.GetProductionSetting(Defs.ParametersCountryOfOrigin)?.Value;
                var result = _documentService.CreateIncomeDocumentForSN(
                  newDocument,
                  NumberSerial,
                  _orderRepository.SelectedOrder,
                  canDocBuffor,
                  countryOfOrigin);

                // Item1 reports success and Item2 carries the new document's identifier, which is
                // handed to the after hook and to label printing.
                if (result.Item1)
                {
                    AfterCreateDocumentDelegate?.Invoke(result.Item2);
                    _dialogService.ShowMessage("Dokument został utworzony pomyślnie");
                    
                    // QuickPrintProductLabel is async void and is not awaited, so the reload below
                    // runs once that method reaches its first incomplete await. Its dialog text
                    // reads IncomeQuantity before that point, so it still shows the entered
                    // quantity.
                    QuickPrintProductLabel(result.Item2);
                    
                    Unloaded();
                    Loaded();
                }
                else
                {
                    _dialogService.ShowMessage("Błąd podczas wystawiania dokumentu");
                }
            }
        }

        /// <summary>
        /// Does nothing unless the ask-for-label-print setting is on and the user answers Yes; an
        /// identifier of -1 also skips printing. After printing it returns the navigation service
        /// to this income screen.
        /// </summary>
        public async void QuickPrintProductLabel(int idDocument)
        {
            var askForProductLabelPrint = _settingsService.GetSettingAskForProductLabelPrint();
            if (!askForProductLabelPrint) return;

            var dialog = _dialogService.ShowDialog(
                new DialogParams()
                {
                    Text = LanguageManager.CommonManager.DoYouWantToPrintLabelsForTheReceivedFinishedProduct + "\n" + LanguageManager.CommonManager.Quantity + ": " + IncomeQuantity,
                    TextAlignment = System.Windows.TextAlignment.Left,
                    DialogButtons = DialogButtons.YesNo
                }
            );

            if (dialog == DialogResult.Yes)
            {
                if (idDocument != -1)
                {
                    var result = _productLabelPrintingService.GetInventoryDocumentByStockDockId(idDocument);
                    if (result == null)
                    {
                        _dialogService.ShowMessage("Coś poszło nie tak :(");
                        return;
                    }
                    // The quantity is rounded to a whole number, with null taken as 0. Math.Round
                    // without a mode rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
                    result.QTY = Math.Round(result.QTY ?? 0);

                    // Serial numbers pass an increment of 1 and other numbers pass 2. The order ID
                    // falls back to -1 when the repository has no selected order.
                    var increment = NumberSerial.IsNumberSeries ? 1 : 2;
                    await _productLabelPrintingService.PrintLableForDocument(result, _orderRepository.SelectedOrder?.ID ?? -1, increment);
                    _navigationService.SelectedView = _views.IncomeInventoryDCOD;
                }
                else
                {
                    return;
                }
            }
            else return;
        }




        /// <summary>
        /// Requires the IncomeInventoryChange permission for the current user; when it is denied
        /// only a message is shown and the keyboard state is left unchanged.
        /// </summary>
        private void SelectionSite()
        {
            if (!_userPermissionService.CheckPermission(_userRepository.SelectedUser.ID, "IncomeInventoryChange"))
            {
                _dialogService.ShowMessage("Brak uprawnień");
            }
            else CloseNumericKeyboard();
        }

        /// <summary>
        /// The keyboard is opened and the inventory-area flag flipped before the permission check,
        /// so that happens even when the change is refused. An argument that is not a BomSite is
        /// ignored.
        /// </summary>
        private void SelectBomSite(object arg)
        {
            OpenNumericKeyoard();
            if (!_userPermissionService.CheckPermission(_userRepository.SelectedUser.ID, "IncomeInventoryChange"))
            {
                _dialogService.ShowMessage("Brak uprawnień");
            }
            else
            {
                if (arg is BomSite bomSite)
                {
                    SelectedBomSite = bomSite;
                }
            }
        }

        private void ShowKeyboard(object arg)
        {
            // The argument is passed straight to the keyboard service. SetConfigurationView and
            // OpenNumericKeyoard call Show with null instead.
            _numericKeyboardServices.Show(arg);
        }


        /// <summary>
        /// Needs the ProductLabelPrinting permission, with true used when no value is found.
        /// Navigation happens only when a default label template exists, and the back action
        /// returns to the income view.
        /// </summary>
        private void ShowProductLabel()
        {
            if (_userRepository.IsPermitted<Boolean>(c => c.ProductLabelPrinting, true))
            {
                var defaultLabel = _productLabelPrintingService.GetDefaultProductLabel();
                if (defaultLabel == null)
                {
                    _dialogService.ShowMessage(LanguageManager.CommonManager.DefaultLabelTemplateNotFoundInProductionManagement ?? "");
                }
                else
                {
                    _navigationService.SetViewCommand.Execute("IncomeDocumentToPrintSelectionView");
                    _navigationService.ReturnCommand = new RelayCommand(() =>
                    {
                        _navigationService.SetViewCommand.Execute("IncomeInventoryView");
                    });
                }
            }
        }

        /// <summary>
        /// Navigation and logout in the shell are disabled while the labels load and enabled again
        /// afterwards, and the progress bar is shown for the same span. Only after loading does it
        /// switch to the documentation view, with the back action returning to the income view.
        /// </summary>
        private async Task ChooseProductLabel()
        {
            if (!_userRepository.IsPermitted<Boolean>(c => c.ChooseProductLabelType, true)) return;
            ProgressBarText = "Trwa ładowanie podglądu";
            ProgressBarVisibility = true;

            var shellViewModel = Ioc.Default.GetRequiredService<IShellViewModel>();
            shellViewModel.NaviagtionButtonsEnabled = false;
            shellViewModel.IsLogoutEnabled = false;

            await _productLabelPrintingService.LoadProductLabels();

            shellViewModel.NaviagtionButtonsEnabled = true;
            shellViewModel.IsLogoutEnabled = true;

            ProgressBarVisibility = false;

            _navigationService.SetViewCommand.Execute("DocumentationView");
            _navigationService.ReturnCommand = new RelayCommand(() =>
            {
                _navigationService.SetViewCommand.Execute("IncomeInventoryView");
            });

            // The method has already awaited the label load, so this final await adds no further
            // wait.
            await Task.CompletedTask;
        }

        /// <summary>
        /// Runs its checks in order and stops at the first failure: permission, a selected order, a
        /// started order, then two checks turned on by production settings, then user confirmation.
        /// A null status from the service is treated as 0, which counts as not started.
        /// </summary>
        private void FinishOrder()
        {
            if (_userRepository.IsPermitted<Boolean>(d => d.FinishOrder, true))
            {
                if (_orderRepository.SelectedOrder == null)
                {
                    _dialogService.ShowMessage(LanguageManager.CommonManager.NoOrderSelected ?? "");
                    return;
                }

                var orderStatus = _orderService.GetOrderStatus(_orderRepository.SelectedOrder.ID) ?? 0;
                if (orderStatus == 0)
                {
                    _dialogService.ShowMessage(LanguageManager.CommonManager.AJobThatHasNotBeenStartedCannotBeCompleted ?? "");
                    return;
                }

                var checkIncomDocExists = _settingsService.GetProductionSetting(Defs.ParametersCheckIncomDocExists);
                bool finishOrderDocForIncomDocTypeValue = false;
                if (checkIncomDocExists?.Value == "1")
                {
                    finishOrderDocForIncomDocTypeValue = true;
                }

                // When turned on, the service's tuple blocks finishing if Item1 is true and
                // supplies the message to show in Item2.
                if (finishOrderDocForIncomDocTypeValue)
                {
                    var checkIncomDocResult = _orderService.CheckIncomDocExists(_orderRepository.SelectedOrder.ID);
                    if (checkIncomDocResult.Item1)
                    {
                        _dialogService.ShowMessage(checkIncomDocResult.Item2);
                        return;
                    }
                }

                var checkFinishedStartedJob = _settingsService.GetProductionSetting(Defs.ParametersCheckFinishedStartedJob);
                bool finishedStartedJobTypeValue = false;
                if (checkFinishedStartedJob?.Value == "1")
                {
                    finishedStartedJobTypeValue = true;
                }
                // Same pattern as the previous check: Item1 true blocks finishing and Item2 is the
                // message shown.
                if (finishedStartedJobTypeValue)
                {
                    var finishedStartedJobResult = _orderService.CheckFinishedStartedJobExist(_orderRepository.SelectedOrder.ID);
                    if (finishedStartedJobResult.Item1)
                    {
                        _dialogService.ShowMessage(finishedStartedJobResult.Item2);
                        return;
                    }
                }
                    
                var dialog = _dialogService.ShowDialog(new DialogParams()
                {
                    Text = LanguageManager.CommonManager.DoYouWantToFinishTheOrder ?? "",
                    DialogButtons = DialogButtons.YesNo
                });

                if (dialog == DialogResult.Yes)
                {
                    // On success the home command runs first, then the repository's selected order
                    // is cleared and the extra top-bar button added by Loaded is removed.
                    if (_orderService.ChangeOrderStatus(_orderRepository.SelectedOrder?.ID ?? -1, OrderStatus.Finished))
                    {
                        var shell = Ioc.Default.GetRequiredService<IShellViewModel>();
                        _dialogService.ShowMessage(LanguageManager.CommonManager.TheOrderHasBeenCompleted ?? "");
                        _navigationService.HomeCommand.Execute(null);
                        _orderRepository.SelectedOrder = null;
                        shell.ExtraButtonOnTopBar = null;
                    }
                    else _dialogService.ShowMessage(LanguageManager.CommonManager.ThereWasProblemTryingToChangeTheStatusOfTheOrder ?? "");
                }
            }
        }


        /// <summary>
        /// Loads the order, then the sites for its item, then the destination site, then the
        /// number's details, each step using the previous one's result. A null at any step throws
        /// with its own message, and the catch turns every exception into a failed tuple with null
        /// data.
        /// </summary>
        private Tuple<bool, String, OrderDCOD, BomSite, IEnumerable<BomSite>, NumberSerial> SetDataFromApi()
        {
            try
            {
                var orderFromApi = _orderBomServices.GetOrderInfo(_orderRepository.SelectedOrder.ID) ?? throw new Exception("Błąd ładowania zlecenia");
                var sitesFromApi = _inventoryService.GetSitesByIdtw(orderFromApi.IdItem) ?? throw new Exception("Bład łądowania magazynów");
                // The destination site has to be among the sites returned for the item, matched by
                // the order's destination site ID; otherwise loading fails with the order's
                // document number in the message.
                var destSite = sitesFromApi.FirstOrDefault(x => x.Id == orderFromApi.IdDestSite) ?? throw new Exception($"Nie znaleziono magazynu docelowego dla zlecenia: {orderFromApi.DocNumber}");
                var snInfo = _orderBomServices.GetInfoNumberSerial(NumberSerial.IdNumber) ?? throw new Exception($"Nie znalezionoinformacji o numerze: {NumberSerial.IdNumber}");
                // The tuple holds success flag, message, order, destination site, all sites and
                // number details, in that order, and SetConfigurationView reads it by those
                // positions.
                return new Tuple<bool, String, OrderDCOD, BomSite, IEnumerable<BomSite>, NumberSerial>(true, "Dane załdowane poprawnie", orderFromApi, destSite, sitesFromApi, snInfo);
            }
            catch (Exception exc)
            {
                return new Tuple<bool, String, OrderDCOD, BomSite, IEnumerable<BomSite>, NumberSerial>(false, exc.Message, null, null, null, null);
            }
        }

        /// <summary>
        /// Layout, title and keyboard-area state are set before the result is checked, so they are
        /// applied even when loading failed. On failure NumberSerial keeps its previous object,
        /// since only the success branch replaces it.
        /// </summary>
        private void SetConfigurationView(Tuple<bool, String, OrderDCOD, BomSite, IEnumerable<BomSite>, NumberSerial> data)
        {
            _orderRepository.SelectedNumberSerialId = NumberSerial.IdNumber;
            IsInventoryAreaActive = false;

            // With one column the width is the grid width less 100, so 500 gives 400. The height
            // spreads four rows over the grid height less 15, so 415 gives 100.
            WidthItemInRightList = CalcWidth(View.GridItem_Right.ActualWidth, 1);
            HeightItemInRightList = CalcHeight(View.GridItem_Right.ActualHeight - 15, 4);
            Shell = Ioc.Default.GetRequiredService<IShellViewModel>();
            // The title shows SN for serial numbers and PN otherwise, followed by the number; a
            // null NumberSerial also gives PN.
            string SNorPN = NumberSerial?.IsNumberSeries ?? false ? "SN" : "PN";
            if (Shell != null) Shell.NavigationService.Title = SNorPN + ": " + NumberSerial?.Number;

            BomSiteCollection = new CollectionViewSource();
            if (data.Item1)
            {
                IsEnabledView = true;
                ProgressBarVisibility = false;
                ProgressBarText = LanguageManager.CommonManager.TheDocumentIsBeingIssued ?? "";


                SelectedOrder = data.Item3;
                SelectedBomSite = data.Item4;
                NumberSerial = data.Item6;



                // Every site returned for the item is marked available before being wrapped for
                // binding.
                foreach (var item in data.Item5) item.IsAvailable = true;

                BomSiteCollection.Source = new ObservableCollection<BomSite>(data.Item5);

                IncomeQuantity = String.Empty;
                IncomeUoM = SelectedOrder.Uom;
                // Focus moves to the quantity box and the keyboard opens with no target, so typing
                // goes to the focused box.
                View.TB_IncomeQuantity.Focus();
                _numericKeyboardServices.Show(null);
            }
            else
            {
                _dialogService.ShowMessage(data.Item2);
                IsEnabledView = false;
            }
            // Runs on both branches and overwrites the empty string set above with the remaining
            // quantity, clamped at zero: 10 planned and 4 made gives 6, while 10 planned and 12
            // made gives 0.
            var quantity = NumberSerial.QtyPlanned - NumberSerial.QtyMaked < Decimal.Zero ? Decimal.Zero : NumberSerial.QtyPlanned - NumberSerial.QtyMaked;
            IncomeQuantity = quantity.ToString();
            // Places the caret after the prefilled quantity so keyboard input is appended to it.
            View.TB_IncomeQuantity.CaretIndex = View.TB_IncomeQuantity.Text.Length;
        }

        /// <summary>
        /// Flips the inventory-area flag every time but opens the keyboard only when it is closed,
        /// focusing the quantity box first.
        /// </summary>
        private void OpenNumericKeyoard()
        {
            IsInventoryAreaActive = !IsInventoryAreaActive;
            if (!_numericKeyboardServices.IsNumericKeyboardOpen)
            {
                View.TB_IncomeQuantity.Focus();
                _numericKeyboardServices.Show(null);
            }
        }

        /// <summary>
        /// Flips the inventory-area flag every time and closes the keyboard only when it is open.
        /// </summary>
        private void CloseNumericKeyboard()
        {
            IsInventoryAreaActive = !IsInventoryAreaActive;
            if (_numericKeyboardServices.IsNumericKeyboardOpen) _numericKeyboardServices.Close();
        }

        /// <summary>
        /// Subtracts 100 and 10 for each gap between columns, divides by the column count and
        /// truncates through the int cast: 430 wide with 3 columns gives 310 / 3, stored as 103.
        /// </summary>
        private Double CalcWidth(Double width, int columnCount) => (int)((width - 100 - (columnCount - 1) * 10) / columnCount);
        /// <summary>
        /// Divides evenly by the row count and truncates toward zero, so 401 over 4 rows gives 100.
        /// </summary>
        private Double CalcHeight(Double height, int rowCount) => (int)(height / rowCount);
    }
}
