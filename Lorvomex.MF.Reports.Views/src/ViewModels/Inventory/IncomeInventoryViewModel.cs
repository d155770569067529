/*
 * View model for the finished-goods receipt screen of the order held in
 * OrderRepository.SelectedOrder. Loaded reloads the full order and sends traceable or
 * delivery-number-reserving orders to the serial-number choice view. Otherwise it applies any
 * warehouse chosen earlier through ChangeSite and clears the two linked quantity fields. A
 * quantity typed in the selected unit or in the base unit is mirrored into the other through a
 * converter factor and kept as a base-unit decimal. MakeIncomeInventoryDocument checks that
 * decimal against settings-driven limits, builds the document on a background task, may offer
 * label printing, then resets the screen by running Unloaded and Loaded. The remaining commands
 * finish the order, open the label views, and print a selected document according to its printer
 * option type.
 */
using Sage.PL.Reports.Keyboard.Interfaces;
using Sage.PL.Reports.Services.Interfaces.Printing;
using Sage.PL.Reports.Services.Interfaces.Views;
using Sage.PL.Reports.Services.Services.Views;
using Lorvomex.MF.Reports.Common;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Common.Navigation;
using Lorvomex.MF.Reports.Entities;
using Lorvomex.MF.Reports.Interface.IDialogBox;
using Lorvomex.MF.Reports.Interface.ILocator;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Interface.IViewModel;
using Lorvomex.MF.Reports.Models;
using Lorvomex.MF.Reports.Models.DialogBox;
using Lorvomex.MF.Reports.Models.Order;
using Lorvomex.MF.Reports.Models.Site;
using Lorvomex.MF.Reports.Models.Utils;
using Lorvomex.MF.Reports.Views.Views.Inventory;
using Lorvomex.MF.Reports.Views.ViewModels.InventoryDCOD;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows;
using System.Text.RegularExpressions;
using System.Drawing.Printing;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using DevExpress.Pdf;
using DevExpress.XtraRichEdit;
using System.Windows.Documents;
using Lorvomex.MF.Reports.Core.Services;

namespace Lorvomex.MF.Reports.Views.ViewModels.Inventory
{
    public class IncomeInventoryViewModel : ObservableObject
    {
        private readonly IUserRepository _userRepository;
        private readonly INavigationService _navigationService;
        private readonly IDialogService _dialogService;
        private readonly IViewsLocator _views;
        private readonly IInventoryService _inventoryService;
        private readonly IOrderService _orderService;
        private readonly IProductsRepository _productsRepository;

        public IOrderRepository OrderRepository { get; }
        public IBomService BomService { get; }
        public ILanguageManager LanguageManager { get; }
        public INumericKeyboardServices NumericKeyboardServices { get; }
        public IPmfViewRegistry _pmfViewRegistry { get; }
        public ISettingsService SettingsService { get; }
        public IncomeInventoryView View;

        /// <summary>
        /// Backing fields for the bindable properties below; each setter raises PropertyChanged so
        /// the view follows them.
        /// </summary>
        InventoryIssueViewState _inventoryIssueViewState;
        IViewManager _viewManger;
        Visibility _infoAboutBuforVisibiliy;
        Visibility _progressBarVisibility;
        string _progressBarText;
        string _incomeQuantitySelectedString;
        /// <summary>
        /// Received quantity in the order's base unit, rounded to 4 places. Both quantity setters
        /// write it, and it is what goes into MakeInventoryDocumentParam and the lot-size and
        /// planned-quantity checks.
        /// </summary>
        decimal _incomeQuantity;
        string _incomeQuantityString;

        /// <summary>
        /// Warehouse picked in ChangeSite; it stays null until a pick is made. It outlives a single
        /// Loaded run and is applied to the order on every later Loaded, provided the permission
        /// and inventory-validity checks pass at that time.
        /// </summary>
        private Site _selectedSite = null;
        private readonly IProductLabelPrintingService _productLabelPrintingService;

        /// <summary>
        /// Only stores the injected services and wires the commands; nothing is loaded here, and
        /// the order is first read in Loaded.
        /// </summary>
        public IncomeInventoryViewModel(IOrderRepository orderRepository,
            IBomService bomService,
            ILanguageManager languageManager,
            INumericKeyboardServices numericKeyboardServices,
            INavigationService navigationService,
            IDialogService dialogService,
            IViewsLocator views,
            IInventoryService inventoryService,
            IPmfViewRegistry pmfViewRegistry,
            IOrderService orderService,
            IUserRepository userRepository,
            ISettingsService settingsService,
            IProductLabelPrintingService productLabelPrintingService,
            IProductsRepository productsRepository
            )
        {

            _navigationService = navigationService;
            _dialogService = dialogService;
            _views = views;
            _inventoryService = inventoryService;
            _pmfViewRegistry = pmfViewRegistry;
            _orderService = orderService;
            _userRepository = userRepository;
            _productsRepository = productsRepository;
            _productLabelPrintingService = productLabelPrintingService;
            NumericKeyboardServices = numericKeyboardServices;
            SettingsService = settingsService;
            BomService = bomService;
            LanguageManager = languageManager;
            OrderRepository = orderRepository;

            // The async commands await their methods, so the UI thread stays free while documents
            // are built or labels loaded.
            LoadedCommand = new RelayCommand(Loaded);
            UnloadedCommand = new RelayCommand(Unloaded);
            MakeInventoryDocCommand = new AsyncRelayCommand(MakeIncomeInventoryDocument);
            SelectionViewCommand = new AsyncRelayCommand(ChangeSite);
            FinishOrderCommand = new RelayCommand(FinishOrder);
            ShowProductLabelCommand = new RelayCommand(ShowProductLabel);
            ChooseProductLabelCommand = new AsyncRelayCommand(ChooseProductLabel);
            PrinterSelectedCommand = new RelayCommand<object>(PrinterSelected);

            // The hook delegates start empty; callers attach them after construction, and every
            // invocation below uses ?. so unset hooks are skipped.
            AfterCreateDocument = null;
            BeforeLoaded = null;
            AfterLoaded = null;
        }

        #region Command

        public ICommand LoadedCommand { get; set; }
        public ICommand UnloadedCommand { get; set; }
        public ICommand FinishOrderCommand { get; set; }

        public ICommand MakeInventoryDocCommand { get; set; }
        public ICommand SelectionViewCommand { get; set; }
        public ICommand ShowProductLabelCommand { get; set; }
        public ICommand ChooseProductLabelCommand { get; set; }
        public ICommand PrinterSelectedCommand { get; set; }



        #endregion

        #region Events

        /// <summary>
        /// AfterCreateDocument receives the list of created document objects, while BeforeLoaded
        /// and AfterLoaded receive this view model.
        /// </summary>
        public IncomeViewDelegate AfterCreateDocument { get; set; }
        public IncomeViewDelegate BeforeLoaded { get; set; }
        public IncomeViewDelegate AfterLoaded { get; set; }

        #endregion

        #region CommandsMethods

        /// <summary>
        /// Rebuilds the screen state for the selected order. Any exception in the sequence is
        /// caught and reported as a single load-error message, so a failure partway leaves the
        /// steps before it applied.
        /// </summary>
        private void Loaded()
        {
            // Runs before the try block, so an exception thrown by this hook is not turned into
            // the load-error message.
            BeforeLoaded?.Invoke(this);
            try
            {
                InfoAboutBuforVisibiliy = Visibility.Collapsed;

                // ustawia wyświetlanie info o tym do którego bufora wystawiane będzie wszystko  
                bool canDoc = SettingsService.CanDocBuffor(Defs.SETTINGS_MANUFACTURE_INCOMETOBUFOR);
                if (canDoc)
                    InfoAboutBuforVisibiliy = Visibility.Visible;

                // Pobierz pełne Zlecenie
                OrderRepository.SelectedOrder = _orderService.GetOrderWithAllDependencies(OrderRepository.SelectedOrder.ID);

                // DCOD chowany jest do normalnego widoku przyjęcia wyrobu gotowego
                if (OrderRepository.SelectedOrder.Traceability || OrderRepository.SelectedOrder.ReservationOfOrderDeliveryNumber)
                {
                    // Resetting IsCorrectionView before navigating makes the serial choice view
                    // open in receipt mode. The early return skips the site, quantity and top-bar
                    // setup below.
                    var incomeChoiceViewModel = Ioc.Default.GetRequiredService<IncomeChoiceSnViewModel>();
                    incomeChoiceViewModel.IsCorrectionView = false;
                    _navigationService.SetViewCommand.Execute("IncomeChoiceSnView");
                    return;
                }

                // The order's own warehouse with its code and description, and the quantity
                // received so far.
                OrderRepository.SelectedOrder.SelectedSite = _inventoryService.GetSiteById(OrderRepository.SelectedOrder.DestSiteID) ?? OrderRepository.SelectedOrder.SelectedSite;
                // Refreshes QtyProduced on the order so the planned-versus-produced checks in
                // MakeIncomeInventoryDocument start from current values.
                _orderService.SetQtyProduced(OrderRepository.SelectedOrder);

                // Wybrano magazyn, użytkownik ma uprawnienia do zmiany magazynu na przyjęciu i inwentaryzacja jest ważna - magazyn zostaje przypisany do zlecenia.
                if (_selectedSite != null && _userRepository.IsPermitted(c => c.IncomeInventoryChange, true) && _inventoryService.IsInventoryValid(_selectedSite.Id))
                {
                    // The previous site's IsSelected is cleared first so that only one Site object
                    // stays marked as selected.
                    if (OrderRepository.SelectedOrder.SelectedSite != null)
                        OrderRepository.SelectedOrder.SelectedSite.IsSelected = false;

                    OrderRepository.SelectedOrder.SelectedSite = _selectedSite;
                    OrderRepository.SelectedOrder.SelectedSite.IsSelected = true;
                }

                // Hides a progress bar that MakeIncomeInventoryDocument may have left visible
                // before it called Loaded.
                ProgressBarVisibility = Visibility.Collapsed;

                // Users allowed to finish orders get an extra top-bar button bound to
                // FinishOrderCommand. FinishOrder sets the button back to null once the order is
                // finished.
                if (_userRepository.IsPermitted(d => d.FinishOrder, false))
                {
                    IShellViewModel vm = Ioc.Default.GetRequiredService<IShellViewModel>();

                    vm.ExtraButtonOnTopBar = new ButtonDescription
                    {
                        Caption = "Zakończ zlecenie",
                        Visibility = Visibility.Visible,
                        Command = FinishOrderCommand,
                        VectorIconPath = "M18,8A2,2 0 0,1 20,10V20A2,2 0 0,1 18,22H6C4.89,22 4,21.1 4,20V10A2,2 0 0,1 6,8H15V6A3,3 0 0,0 12,3A3,3 0 0,0 9,6H7A5,5 0 0,1 12,1A5,5 0 0,1 17,6V8H18M12,17A2,2 0 0,0 14,15A2,2 0 0,0 12,13A2,2 0 0,0 10,15A2,2 0 0,0 12,17Z"
                    };
                }

                // Loaded always puts the screen into the Receipt state.
                InventoryIssueViewState = InventoryIssueViewState.Receipt;

                //Ustawienie ViewManegera
                try
                {
                    // A resolution matching neither case leaves ViewManger unchanged, which is
                    // null on the first load. Only an exception falls back to the 4:3 manager.
                    Resolution resolution = SettingsService.GetSettingResolution();
                    switch (resolution)
                    {
                        case Resolution.Resolution16_9:
                            ViewManger = new ViewManger16x9();
                            break;
                        case Resolution.Resolution4_3:
                            ViewManger = new ViewManager4x3();
                            break;
                    }
                }
                catch (Exception)
                {
                    ViewManger = new ViewManager4x3();
                }

                // Both setters run with an empty string. It fails TryParse, so both strings become
                // empty and _incomeQuantity becomes 0.
                IncomeQuantitySelected = string.Empty;
                IncomeQuantity = String.Empty;

                // Runs only when no exception occurred earlier in the try block; the serial-number
                // redirect above returns before reaching it.
                AfterLoaded?.Invoke(this);
            }
            catch (Exception)
            {
                _dialogService.ShowMessage("Błąd ładowania okna");
            }
        }

        /// <summary>
        /// Also called directly by MakeIncomeInventoryDocument. Clearing LastDocumentInfo there
        /// comes after the label print, which still needs it.
        /// </summary>
        private void Unloaded()
        {
            NumericKeyboardServices.CloseNumericKeyboardCommand.Execute(null);
            LastDocumentInfo = null;
        }

        /// <summary>
        /// Gate sequence: permission, planned-quantity refresh, lot-size cap,
        /// planned-versus-produced cap, then user confirmation. Any failing gate returns before the
        /// progress bar and the background work start.
        /// </summary>
        private async Task MakeIncomeInventoryDocument()
        {
            LastDocumentInfo = null;

            if (!_userRepository.IsPermitted(c => c.InventoryIncome, true))
                return;

            // QTYPlanned is read before and after SetQtyProduced. If the refresh changed it, the
            // user must confirm the new value before the receipt goes ahead.
            decimal? qtyPlannedOld = OrderRepository.SelectedOrder.QTYPlanned;
            _orderService.SetQtyProduced(OrderRepository.SelectedOrder);
            decimal? qtyPlannedNew = OrderRepository.SelectedOrder.QTYPlanned;

            if (qtyPlannedOld != qtyPlannedNew)
                if (_dialogService.ShowDialog(new DialogParams()
                {
                    DialogButtons = DialogButtons.YesNo,
                    Text = $"Ilość wyprodukowana uległa zmienie z {qtyPlannedOld} na {qtyPlannedNew}, Czy chcesz kontunouwać przyjęcie?"
                }) == DialogResult.No)
                    return;

            // Settings are compared to the string "1"; a missing setting or any other value turns
            // the check off.
            var blockIncomeOfMoreThanPlannedForLotSize = SettingsService.GetProductionSetting(Defs.ParametersBlockIncomeOfMoreThanPlannedForLotSize);
            // A LotSize of 0 means no cap. Example: LotSize 50 and a typed 60 is refused, while
            // LotSize 0 and a typed 60 passes.
            if (blockIncomeOfMoreThanPlannedForLotSize?.Value == "1" && _incomeQuantity > OrderRepository.SelectedOrder.Receipt.LotSize && OrderRepository.SelectedOrder.Receipt.LotSize != 0)
            {
                _dialogService.ShowMessage("Ilość przyjęcia nie może być większa niż wielkość partii");
                return;
            }

            var compareIncomeQuantityWithPlannedQuantity = SettingsService.GetProductionSetting(Defs.ParametersCompareIncomeQuantityWithPlannedQuantity);
            if (compareIncomeQuantityWithPlannedQuantity?.Value == "1")
            {
                // A null planned quantity cannot be compared, so the receipt stops with a message
                // instead of treating it as 0.
                if (OrderRepository.SelectedOrder.QTYPlanned == null)
                {
                    _dialogService.ShowMessage((LanguageManager.CommonManager.ProblemWithGettingThePlannedQuantity ?? ""));
                    return;
                }

                // A null produced quantity counts as 0. If produced has already reached planned,
                // the order is treated as complete and no receipt is allowed.
                var qtyProduced = OrderRepository.SelectedOrder.QtyProduced ?? 0;
                var qtyPlanned = OrderRepository.SelectedOrder.QTYPlanned ?? 0;

                // Stwierdzenie, że zlecenie jest już zakończone.
                if (qtyProduced >= qtyPlanned)
                {
                    _dialogService.ShowMessage((LanguageManager.CommonManager.TheAcceptedQuantityCannotBeGreaterThanThePlannedQuantity ?? ""));
                    return;
                }

                // Sprawdznie, czy przyjęto za dużą ilość materiału na zlecenie
                var incomeQuantityChacked = CheckIncomeQuantity(qtyPlanned, qtyProduced, _incomeQuantity, out decimal quantity);

                // CheckIncomeQuantity returns true when the receipt would exceed the plan. The
                // message shows the remaining room, planned minus produced, for example 100 − 80 =
                // 20.
                if (incomeQuantityChacked == true)
                {
                    _dialogService.ShowMessage($"{LanguageManager.CommonManager.TheAcceptedQuantityCannotBeGreaterThanThePlannedQuantity}\n" +
                    $"{LanguageManager.CommonManager.RemainedQuantity} {qtyPlanned - qtyProduced}");
                    return;
                }
            }

            // The parameter is built from the base-unit decimal, not from either display string.
            MakeInventoryDocumentParam makeInventoryDocumentParam = new MakeInventoryDocumentParam(StockDocKind.INVENTORY_RECEIPT, _incomeQuantity);

            if (_dialogService.ShowDialog(new DialogParams()
            {
                DialogButtons = DialogButtons.YesNo,
                Text = LanguageManager.CommonManager.WantToCreateDocument
            }) == DialogResult.No)
                return;

            // Navigation and logout are disabled while the document is built, so the order cannot
            // change before the result returns. They are re-enabled when the call returns
            // normally.
            ProgressBarText = LanguageManager.CommonManager.TheDocumentIsBeingIssued ?? "";
            ProgressBarVisibility = Visibility.Visible;
            IShellViewModel shellViewModel = Ioc.Default.GetRequiredService<IShellViewModel>();
            shellViewModel.NaviagtionButtonsEnabled = false;
            shellViewModel.IsLogoutEnabled = false;

            // The document service runs on a worker thread. Item1 carries the user message and
            // success flag, and Item2 the created document objects.
            Tuple<FeedbackMessage, List<object>> result = await Task.Run(() =>
                BomService.MakeInventoryDocument(makeInventoryDocumentParam));

            shellViewModel.NaviagtionButtonsEnabled = true;
            shellViewModel.IsLogoutEnabled = true;
            ProgressBarVisibility = Visibility.Collapsed;

            // The service's message is shown whether the document succeeded or failed.
            _dialogService.ShowMessage(result.Item1.MessageToUser);

            // Only a successful document stores the document list, fires AfterCreateDocument and
            // offers label printing.
            if (result.Item1.IsSuccess)
            {
                LastDocumentInfo = result.Item2;
                AfterCreateDocument?.Invoke(LastDocumentInfo);
                await QuickPrintProductLabel();
            }

            // Recomputes the produced quantity so it includes the receipt just booked.
            _orderService.SetQtyProduced(OrderRepository.SelectedOrder);

            // Unloaded and then Loaded close the keyboard, clear LastDocumentInfo, reload the
            // order and empty the quantity fields for the next receipt.
            Unloaded();
            Loaded();
        }

        /// <summary>
        /// Objects returned with the last created document. QuickPrintProductLabel reads its first
        /// element as a ProductionInventory.
        /// </summary>
        public List<object> LastDocumentInfo { get; set; }

        /// <summary>
        /// Lets a permitted user pick a target warehouse. The pick is only stored here; Loaded
        /// applies it later after its own checks.
        /// </summary>
        private async Task ChangeSite()
        {
            if (!_userRepository.IsPermitted(c => c.IncomeInventoryChange, true))
                return;

            // Every site returned becomes a selection item labelled with its code and description.
            IEnumerable<Site> sitesObj = _inventoryService.GetSites();
            // The order's current site is marked so it shows as preselected; an order with no site,
            // or one missing from the list returned by GetSites, shows no site preselected.
            Site currentSite = sitesObj.FirstOrDefault(c => c.Id == OrderRepository.SelectedOrder.SelectedSite?.Id);
            if (currentSite != null)
                currentSite.IsSelected = true;

            List<SelectionItem> items = new List<SelectionItem>();

            foreach (Site site in sitesObj)
            {
                SelectionItem item = new SelectionItem(LanguageManager.CommonManager.Code + ": " + site.Code + "\n" + LanguageManager.CommonManager.Name + ": " + site.Description, site, site.IsSelected);
                items.Add(item);
            }

            // The selection view is awaited on a worker task. Afterwards the screen returns to the
            // income view whatever the result.
            var selectionItemResult = await Task.Run(() => _navigationService.ShowSelectionView<Site>(new SelectionParam(x => _views.InventoryIncome) { ItemSource = items }, true, true));
            _navigationService.SetViewCommand.Execute(_views.InventoryIncome);

            // A null result, meaning nothing was chosen, keeps the earlier _selectedSite.
            if (selectionItemResult != null)
            {
                _selectedSite = selectionItemResult;
            }
        }

        // Szybkie drukowanie etykiety
        private async Task QuickPrintProductLabel()
        {
            // When the ask-for-label setting is off, no dialog is shown and the method ends
            // without navigating.
            var askForProductLabelPrint = SettingsService.GetSettingAskForProductLabelPrint();
            if (!askForProductLabelPrint)
            {
                return;
            }

            // The dialog shows the base-unit quantity string, which the reset in
            // MakeIncomeInventoryDocument has not yet cleared at this point.
            var dialogResult = _dialogService.ShowDialog(new DialogParams()
            {
                Text = $"{LanguageManager.CommonManager.DoYouWantToPrintLabelsForTheReceivedFinishedProduct}\n{LanguageManager.CommonManager.Quantity}: {IncomeQuantity}",
                TextAlignment = System.Windows.TextAlignment.Left,
                DialogButtons = DialogButtons.YesNo
            });

            if (dialogResult == DialogResult.Yes)
            {
                if (LastDocumentInfo != null)
                {
                    // Only the first document object is used for the label.
                    object lastDocument = LastDocumentInfo.FirstOrDefault();
                    if (lastDocument != null)
                    {
                        var document = lastDocument as ProductionInventory;
                        // A null StockDocumentID is looked up as 0. If no inventory document is
                        // found, the method shows a message and stops.
                        var inventoryDocument = _productLabelPrintingService.GetInventoryDocumentByStockDockId(document.StockDocumentID.GetValueOrDefault());
                        if (inventoryDocument == null)
                        {
                            _dialogService.ShowMessage("Coś poszło nie tak :(");
                            return;
                        }
                        // A missing serial-number type is passed on as -1, and a missing order ID
                        // likewise as -1.
                        var typeSerialNumbers = inventoryDocument.TypeSerialNumbers ?? -1;
                        await _productLabelPrintingService.PrintLableForDocument(document, OrderRepository.SelectedOrder?.ID ?? -1, typeSerialNumbers);
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
            }
            else
            {
                return;
            }

            // Reached only after a label print has been awaited; every other path returns earlier
            // and leaves the current view as it is.
            _navigationService.SelectedView = _views.InventoryIncome;
        }

        /// <summary>
        /// Closes the selected order after a chain of checks. Each check that fails shows its
        /// message and returns, so the status changes only after every check passes and the user
        /// answers Yes.
        /// </summary>
        private void FinishOrder()
        {
            if (_userRepository.IsPermitted(c => c.FinishOrder, true))
            {
                if (OrderRepository.SelectedOrder == null)
                {
                    _dialogService.ShowMessage(LanguageManager.CommonManager.NoOrderSelected ?? "");
                    return;
                }

                // A null status is treated as 0, so an order with no status counts as not started
                // and cannot be finished.
                int orderStatus = _orderService.GetOrderStatus(OrderRepository.SelectedOrder.ID) ?? 0;
                if (orderStatus == 0)
                {
                    _dialogService.ShowMessage(LanguageManager.CommonManager.AJobThatHasNotBeenStartedCannotBeCompleted ?? "");
                    return;
                }

                // The two optional checks run only when their setting is "1". In each result
                // tuple, Item1 true means the order is blocked and Item2 holds the message shown.
                ProductionSysSettings checkIncomDocExists = SettingsService.GetProductionSetting(Defs.ParametersCheckIncomDocExists);
                bool isActiveIncomDocExists = false;
                if (checkIncomDocExists?.Value == "1")
                {
                    isActiveIncomDocExists = true;
                }
                if (isActiveIncomDocExists)
                {
                    Tuple<bool, string> checkDocumentExistsResult = _orderService.CheckIncomDocExists(OrderRepository.SelectedOrder.ID);
                    if (checkDocumentExistsResult.Item1)
                    {
                        _dialogService.ShowMessage(checkDocumentExistsResult.Item2);
                        return;
                    }
                }

                ProductionSysSettings checkFinishedStartedJobExist = SettingsService.GetProductionSetting(Defs.ParametersCheckFinishedStartedJob);
                bool isfinishedStartedJobExistActive = false;
                if (checkFinishedStartedJobExist?.Value == "1")
                {
                    isfinishedStartedJobExistActive = true;
                }

                if (isfinishedStartedJobExistActive)
                {
                    Tuple<bool, string> checkFinishedStartedResult = _orderService.CheckFinishedStartedJobExist(OrderRepository.SelectedOrder.ID);
                    if (checkFinishedStartedResult.Item1)
                    {
                        _dialogService.ShowMessage(checkFinishedStartedResult.Item2);
                        return;
                    }
                }

                // A null question text shows as an empty dialog text, and the same ?? "" pattern
                // is used for the other messages here.
                DialogResult dialogResult = _dialogService.ShowDialog(new DialogParams()
                {
                    Text = LanguageManager.CommonManager.DoYouWantToFinishTheOrder ?? "",
                    DialogButtons = DialogButtons.YesNo
                });

                if (dialogResult == DialogResult.Yes)
                {
                    // ChangeOrderStatus returns false on failure; the order and the top-bar button
                    // are then left as they were.
                    if (_orderService.ChangeOrderStatus(OrderRepository.SelectedOrder?.ID ?? -1, OrderStatus.Finished))
                    {
                        IShellViewModel vm = Ioc.Default.GetRequiredService<IShellViewModel>();

                        _dialogService.ShowMessage(LanguageManager.CommonManager.TheOrderHasBeenCompleted ?? "");

                        // Navigation home happens before SelectedOrder is cleared and the finish
                        // button is removed from the shell's top bar.
                        _navigationService.HomeCommand.Execute(null);

                        OrderRepository.SelectedOrder = null;
                        vm.ExtraButtonOnTopBar = null;
                    }
                    else
                        _dialogService.ShowMessage(LanguageManager.CommonManager.ThereWasProblemTryingToChangeTheStatusOfTheOrder ?? "");
                }
            }
        }

        /// <summary>
        /// Opens the document-to-print view only when a default label template exists.
        /// </summary>
        private void ShowProductLabel()
        {
            if (_userRepository.IsPermitted(c => c.ProductLabelPrinting, true))
            {
                // A null default template stops the command with a message and no navigation.
                var defaultProductLabel = _productLabelPrintingService.GetDefaultProductLabel();
                if (defaultProductLabel == null)
                {
                    _dialogService.ShowMessage(LanguageManager.CommonManager.DefaultLabelTemplateNotFoundInProductionManagement ?? "");
                    return;
                }
                _navigationService.SetViewCommand.Execute("IncomeDocumentToPrintSelectionView");
            }
        }

        /// <summary>
        /// Loads the label templates under a progress bar, with navigation and logout disabled, and
        /// then opens DocumentationView.
        /// </summary>
        private async Task ChooseProductLabel()
        {
            if (!_userRepository.IsPermitted(c => c.ChooseProductLabelType, true))
                return;

            ProgressBarText = "Trwa ładowanie podglądu";
            ProgressBarVisibility = Visibility.Visible;
            IShellViewModel shellViewModel = Ioc.Default.GetRequiredService<IShellViewModel>();
            shellViewModel.NaviagtionButtonsEnabled = false;
            shellViewModel.IsLogoutEnabled = false;
            await _productLabelPrintingService.LoadProductLabels();
            shellViewModel.NaviagtionButtonsEnabled = true;
            shellViewModel.IsLogoutEnabled = true;
            ProgressBarVisibility = Visibility.Collapsed;
            // The await of Task.CompletedTask that follows finishes at once and adds nothing.
            _navigationService.SetViewCommand.Execute("DocumentationView");            
            await Task.CompletedTask;
        }

        /// <summary>
        /// Chooses the print path by the runtime type of the option sent from the printer picker.
        /// For image, PDF, spreadsheet and Word options, printing is followed by a return to the
        /// documentation view.
        /// </summary>
        private void PrinterSelected(object param)
        {
            // A Repx option is printed here and then, matching none of the types below, reaches
            // the final else and runs ReturnCommand.
            if (param is RepxPrinterOption repxPrinterOption)
            {
                PrintRepx(repxPrinterOption);
            }

            // Any value that is none of these option types, including null, leads only to
            // ReturnCommand.
            if (param is ImagePrinterOption imagePrinterOption)
            {
                imagePrinterOption.Report.Print(imagePrinterOption.Printer);
                _navigationService.SelectedView = _views.Documentation;
            }
            else if (param is PdfPrinterOption pdfPrinterOption)
            {
                pdfPrinterOption.PdfViewer.Print(new PdfPrinterSettings(new PrinterSettings { PrinterName = pdfPrinterOption.Printer }));
                _navigationService.SelectedView = _views.Documentation;
            }
            else if (param is XlsPrinterOption xlsPrinterOption)
            {
                xlsPrinterOption.SpreadsheetControl.Print(new PrinterSettings { PrinterName = xlsPrinterOption.Printer });
                _navigationService.SelectedView = _views.Documentation;
            }
            else if (param is DocPrinterOption docPrinterOption)
            {
                docPrinterOption.RichEditControl.Print(new PrinterSettings { PrinterName = docPrinterOption.Printer });
                _navigationService.SelectedView = _views.Documentation;
            }
            else
                _navigationService.ReturnCommand.Execute(null);
        }

        /// <summary>
        /// The stored layout bytes are loaded into the report object before printing. The memory
        /// stream is disposed once the layout is read, and the print tool when printing ends.
        /// </summary>
        private void PrintRepx(RepxPrinterOption printerOption)
        {
            using (ReportPrintTool reportPrintTool = new ReportPrintTool(printerOption.RepxItem.XtraReport, false))
            {
                using (MemoryStream ms = new MemoryStream(printerOption.RepxItem.Bytes))
                {
                    printerOption.RepxItem.XtraReport.LoadLayout(ms);
                }

                reportPrintTool.Print(printerOption.Printer);
            }
        }

        /// <summary>
        /// Public helper for the planned-quantity check; it returns true when the receipt would
        /// overshoot the plan.
        /// </summary>
        public bool CheckIncomeQuantity(decimal qtyPlanned, decimal qtyProduced, decimal incomeQuantity, out decimal quantity)
        {
            // Example: planned 100, produced 80, income 30 gives 100 − 110 = −10, so the result is
            // true. An income of 20 gives 0 and is allowed.
            quantity = qtyPlanned - (qtyProduced + incomeQuantity);
            return quantity < 0;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Chosen in Loaded from the resolution setting.
        /// </summary>
        public IViewManager ViewManger { get { return _viewManger; } set { _viewManger = value; OnPropertyChanged(nameof(ViewManger)); } }

        public InventoryIssueViewState InventoryIssueViewState
        {
            get { return _inventoryIssueViewState; }
            set
            {
                _inventoryIssueViewState = value;
                OnPropertyChanged(nameof(InventoryIssueViewState));
            }
        }

        public Visibility ProgressBarVisibility
        {
            get { return _progressBarVisibility; }
            set
            {
                _progressBarVisibility = value;
                OnPropertyChanged(nameof(ProgressBarVisibility));
            }
        }

        public string ProgressBarText
        {
            get { return _progressBarText; }
            set
            {
                _progressBarText = value;
                OnPropertyChanged(nameof(ProgressBarText));
            }
        }

        public Visibility InfoAboutBuforVisibiliy
        {
            get { return _infoAboutBuforVisibiliy; }
            set
            {
                _infoAboutBuforVisibiliy = value;
                OnPropertyChanged(nameof(InfoAboutBuforVisibiliy));
            }
        }

        /// <summary>
        /// Both values are recomputed on every read from the order's selected receipt unit and its
        /// product. The null-conditionals pass nulls through to the repository when there is no
        /// order or receipt.
        /// </summary>
        public string IncomeQuantitySelectedUoM => _productsRepository.GetSelectedUoM(OrderRepository?.SelectedOrder?.Receipt?.UoMSelected,
                                                                                      OrderRepository?.SelectedOrder?.ProductView);

        public decimal IncomeQuantitySelectedConverter => _productsRepository.GetSelectedUoMConverter(OrderRepository?.SelectedOrder?.Receipt?.UoMSelected,
                                                                                                      OrderRepository?.SelectedOrder?.ProductView);

        /// <summary>
        /// Needs a selected order, because SelectedOrder is dereferenced without a null check.
        /// </summary>
        public string IncomeQuantityUoM => OrderRepository.SelectedOrder.ItemUoM;


        /// <summary>
        /// Quantity typed in the selected unit. Setting it also recomputes the base-unit string and
        /// decimal. The other property's backing fields are written directly, so the two setters
        /// never call each other.
        /// </summary>
        public string IncomeQuantitySelected
        {
            get { return _incomeQuantitySelectedString; }
            set
            {
                // Whitespace is stripped and '.' turned into ',', so "1 234.5" becomes "1234,5",
                // and the ',' parses as the decimal separator whatever the culture.
                value = Regex.Replace(value, @"\s+", "");
                var val = value.Replace('.', ',');
                _incomeQuantitySelectedString = val;

                // Parsing with the invariant culture needs '.', so the ',' kept for display is
                // swapped back for the parse. A value that fails to parse clears both quantities.
                if (decimal.TryParse(_incomeQuantitySelectedString.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal incomeSelectedQty))
                {
                    // Example: converter 12 and input "2.5" give 2.5 × 12 = 30, shown as "30". G29
                    // drops trailing zeros and the result is rounded to 4 places.
                    _incomeQuantityString = Math.Round(incomeSelectedQty * IncomeQuantitySelectedConverter, 4).ToString("G29").Replace('.', ',');
                    _incomeQuantity = Math.Round(incomeSelectedQty * IncomeQuantitySelectedConverter, 4);
                }
                else
                {
                    _incomeQuantityString = "";
                    _incomeQuantity = default(decimal);
                }

                // Both properties are raised because both backing strings changed.
                OnPropertyChanged(nameof(IncomeQuantitySelected));
                OnPropertyChanged(nameof(IncomeQuantity));
            }
        }

        /// <summary>
        /// Quantity in the order's base unit. Setting it stores the parsed decimal as it is and
        /// derives the selected-unit string by dividing by the converter.
        /// </summary>
        public string IncomeQuantity
        {
            get { return _incomeQuantityString; }
            set
            {
                value = Regex.Replace(value, @"\s+", "");
                var val = value.Replace('.', ',');
                _incomeQuantityString = val;

                // Example: converter 12 and input "30" give 30 / 12 = 2.5, which is shown as
                // "2,5".
                if (decimal.TryParse(_incomeQuantityString.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal incomeQty))
                {
                    _incomeQuantity = incomeQty;
                    _incomeQuantitySelectedString = Math.Round(incomeQty / IncomeQuantitySelectedConverter, 4).ToString("G29").Replace('.', ',');
                }
                else
                {
                    _incomeQuantity = default(decimal);
                    _incomeQuantitySelectedString = "";
                }

                // The order is the reverse of the other setter's, but both properties are still
                // raised so the two fields stay in step on screen.
                OnPropertyChanged(nameof(IncomeQuantity));
                OnPropertyChanged(nameof(IncomeQuantitySelected));
            }
        }
        #endregion
    }
}
