/*
 * Sets how much of each BOM item of the selected order is issued from stock and makes the
 * inventory document. InventoryIssueViewState moves the screen between New (the order's items plus
 * a trailing placeholder), First (the selected item's inventory states) and Second (its
 * deliveries). Two button handlers rebuild ViewList for each state. Unit steps, sets and fill
 * change quantities, and FillBomItemDeliveries spreads an item's total over its deliveries, then
 * resets the total to their sum. SelectedOrder, SelectedItem and the IsSelected flags carry shared
 * state, and MakeIssueDoc ends by rerunning Unloaded and Loaded.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Xpf.Editors.Helpers;
using Sage.PL.Reports.DialogBox.Services;
using Sage.PL.Reports.Keyboard.Interfaces;
using Sage.PL.Reports.Services.Interfaces.Views;
using Sage.PL.Reports.Services.Services.Views;
using Lorvomex.MF.Reports.Common;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Common.PaginationBase;
using Lorvomex.MF.Reports.Common.PaginationBase.Commands;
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
using Lorvomex.MF.Reports.Views.ViewModels.InventoryDCOD;
using Lorvomex.MF.Reports.Views.Views.Inventory;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace Lorvomex.MF.Reports.Views.ViewModels.Inventory
{
    /// <summary>
    /// The paging members used below belong to PageViewModelBase: CurrentPage, ItemPerPage,
    /// TotalPages, PreviousPageEnabled, ViewList, View_Filter, CalculateTotalPages and
    /// FindItemPage.
    /// </summary>
    public class IssueInventoryViewModel : PageViewModelBase, IInventoryIssueViewModel
    {
        private readonly IBomService _bomService;
        private readonly IBomRepository _bomRepository;
        private readonly INumericKeyboardServices _numericKeyboardServices;
        private readonly IKeyboardServices _keyboardServices;
        private readonly INavigationService _navigationService;
        private readonly IUserRepository _usersRepository;
        private readonly IDialogService _dialogSerivce;
        private readonly ISettingsService _settingsService;

        /// <summary>
        /// Loaded sets it from the resolution setting, and its ItemsPerPage sizes every card-view
        /// and state page built afterwards.
        /// </summary>
        private IViewManager _viewManger;
        private InventoryIssueViewState _inventoryIssueViewState;
        private Visibility _pageNextItem;
        private Visibility _progressBarVisibility;
        private string _progressBarText;
        private PresentationBomItem _modePresentation;
        private Visibility _visbilityKeyboardButton;
        private string _quantityToRelease;
        /// <summary>
        /// Starts as an empty BomItem, but Loaded replaces it with null, so the handlers below
        /// treat null as no item chosen.
        /// </summary>
        private BomItem _selectedItem = new();
        /// <summary>
        /// Each ChangedSortType call flips it. True means the list is sorted ascending by product
        /// name, and false means descending.
        /// </summary>
        private bool _directSort = false;
        /// <summary>
        /// Holds the BOM list page saved when leaving New for First or Second, and that page is
        /// restored on the way back. It starts at page 1.
        /// </summary>
        private int _lastActviePage = 1;
        /// <summary>
        /// The top-bar button that calls SwitchView. SwitchView swaps its icon path to show the
        /// other view.
        /// </summary>
        private ButtonDescription _buttonDescription;
        /// <summary>
        /// True for the paged card view and false for the full list view. Loaded resets it to true,
        /// and SwitchView flips it.
        /// </summary>
        private bool _isCardView;
        private string _changeTextSearch;
        private Visibility _listViewVisibility;
        /// <summary>
        /// SelectedOrder on this repository holds the BomItems that every handler reads and
        /// changes. Loaded and AfterLoad check it for null, but the other handlers that use it do
        /// not.
        /// </summary>
        public IOrderRepository OrderRepository { get; }
        public ILanguageManager LanguageManager { get; }

        /// <summary>
        /// Only stores the services and builds the commands. The order's BOM is loaded later, in
        /// Loaded, which runs through LoadedCommand.
        /// </summary>
        public IssueInventoryViewModel(
            IBomRepository bomRepository,
            IOrderRepository orderRepository,
            INumericKeyboardServices numericKeyboardServices,
            IBomService bomService,
            ILanguageManager languageManager,
            IKeyboardServices keyboardServices,
            INavigationService navigationService,
            ISettingsService settingsService,
            IUserRepository usersRepository,
            IDialogService dialogSerivce)
        {
            _settingsService = settingsService;
            _usersRepository = usersRepository;
            _dialogSerivce = dialogSerivce;
            _bomRepository = bomRepository;
            _numericKeyboardServices = numericKeyboardServices;
            _bomService = bomService;
            LanguageManager = languageManager;
            _keyboardServices = keyboardServices;
            _navigationService = navigationService;
            OrderRepository = orderRepository;

            LoadedCommand = new RelayCommand(Loaded);
            // The RelayCommand built on the line above is passed through Extend with AfterLoad,
            // and only the returned command is stored.
            LoadedCommand = LoadedCommand.Extend(AfterLoad);
            UnloadedCommand = new RelayCommand(Unloaded);
            OpenKeyboardCommand = new RelayCommand(() =>
            {
                _keyboardServices.ShowKeyboard();
            });
            SelectBomItemCommand = new RelayCommand<object>(SelectBomItem);
            ShowNumericKeyBoardCommand = new RelayCommand<object>(x =>
            {
                _numericKeyboardServices.Show(x);
            });
            ChangeDeliveriesCommand = new RelayCommand<object>(DeliveryButtonPressed);
            InventoryButtonCommand = new RelayCommand(InventoryStateButtonPressed);
            AddItemCommand = new RelayCommand(ShowProductsDialog);
            // Both paging commands are built over this instance. The handlers below call their
            // CanExecute after changing pages and discard the result.
            NextPageCommand = new NextPageCommand(this);
            PreviousPageCommand = new PreviousPageCommand(this);
            SelectDeliveryCommand = new RelayCommand<object>(SelectDelivery);
            SelectInventoryCommand = new RelayCommand<object>(SelectInventory);
            MakeInventoryDocCommand = new AsyncRelayCommand(MakeIssueDoc);
            AddUnitQTYCommand = new RelayCommand<object>(AddUnitQty);
            MinusUnitQTYCommand = new RelayCommand<object>(MinusUnitQty);
            AddSetCommand = new RelayCommand(AddSet);
            FillBomCommand = new RelayCommand(FillBom);
            SelectPageForBomItemCommand = new RelayCommand<object>(FindPageForBomItem);
            ChangedSortTypeCommand = new RelayCommand(ChangedSortType);

            // The three hooks start unset. Every call site invokes them with ?., so an unset hook
            // is skipped.
            AfterCreateDocument = null;
            BeforeLoaded = null;
            AfterLoaded = null;
        }

        public ICommand AddItemCommand { get; set; }
        public ICommand UnloadedCommand { get; set; }
        public ICommand ChangeDeliveriesCommand { get; set; }
        public ICommand LoadedCommand { get; set; }
        public ICommand SelectDeliveryCommand { get; set; }
        public ICommand SelectInventoryCommand { get; set; }
        public ICommand AddSetCommand { get; set; }
        public ICommand FillBomCommand { get; set; }
        public ICommand InventoryButtonCommand { get; set; }
        public ICommand MinusUnitQTYCommand { get; set; }
        public ICommand AddUnitQTYCommand { get; set; }
        public ICommand MakeInventoryDocCommand { get; set; }
        public ICommand ShowNumericKeyBoardCommand { get; set; }
        public ICommand SelectBomItemCommand { get; set; }
        public ICommand SelectPageForBomItemCommand { get; set; }
        public ICommand OpenKeyboardCommand { get; set; }
        public ICommand ChangedSortTypeCommand { get; set; }

        /// <summary>
        /// BeforeLoaded and AfterLoaded receive this view model around Loaded, and AfterLoaded runs
        /// only when an order is selected and loading did not throw. AfterCreateDocument receives
        /// LastDocumentInfo after a successful document.
        /// </summary>
        public IssueViewDelegate AfterCreateDocument { get; set; }
        public IssueViewDelegate BeforeLoaded { get; set; }
        public IssueViewDelegate AfterLoaded { get; set; }

        /// <summary>
        /// Resets the screen to the New state in card view and rebuilds ViewList from the selected
        /// order's BOM items. It runs on load and again at the end of MakeIssueDoc.
        /// </summary>
        private void Loaded()
        {
            BeforeLoaded?.Invoke(this);
            ProgressBarVisibility = Visibility.Collapsed;
            _isCardView = true;
            ListViewVisibility = Visibility.Collapsed;
            // When the settings name an external keyboard, the on-screen keyboard button is
            // hidden.
            VisbilityKeyboardButton = _settingsService.GetSettingWorkWithExternalKeyboard()
                ? Visibility.Collapsed
                : Visibility.Visible;

            // The top-bar toggle is recreated on every load with the card-view icon, matching
            // _isCardView set to true above.
            _buttonDescription = new ButtonDescription()
            {
                VectorIconPath = "M9,5V9H21V5M9,19H21V15H9M9,14H21V10H9M4,9H8V5H4M4,19H8V15H4M4,14H8V10H4V14Z",
                Command = new RelayCommand(SwitchView)
            };

            // The shell shows this toggle until Unloaded sets the button back to null.
            var shellViewModel = Ioc.Default.GetService<IShellViewModel>();
            shellViewModel.ExtraButtonOnTopBar = _buttonDescription;

            // Loading always starts with no chosen item and in the New state.
            SelectedItem = null;
            ModePresentation = _settingsService.GetSettingPresentationBomItem();
            InventoryIssueViewState = InventoryIssueViewState.New;
            try
            {
                try
                {
                    // The resolution setting picks the view manager that supplies ItemsPerPage,
                    // and an exception while reading it falls back to the 4:3 manager. A value
                    // matching neither case leaves ViewManger as it was.
                    switch (_settingsService.GetSettingResolution())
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

                // With no selected order the method stops here. The view manager is set, but
                // ViewList is not rebuilt and AfterLoaded does not run.
                if (OrderRepository.SelectedOrder == null) return;
                // BOM items are fetched from the repository only while the collection is null. On
                // later loads the existing collection is kept, and GetValuesForItems is called for
                // the items that have a Product.
                if (OrderRepository.SelectedOrder.BomItems == null)
                    OrderRepository.SelectedOrder.BomItems =
                        new System.Collections.ObjectModel.ObservableCollection<BomItem>(_bomRepository.GetBomItems(OrderRepository.SelectedOrder.ID));
                else
                {
                    _bomRepository.GetValuesForItems(OrderRepository.SelectedOrder.BomItems.Where(c => c.Product != null));
                }
                // Adds a New-state placeholder only when no item is already New, so repeated loads
                // do not stack placeholders.
                if (OrderRepository.SelectedOrder.BomItems.All(c => c.BomItemState != BomItemState.New))
                {
                    OrderRepository.SelectedOrder.BomItems.Add(new() {BomItemState = BomItemState.New});
                }

                _keyboardServices.CloseKeyboard();
                // The card source is a sorted copy, not the ObservableCollection itself. Items
                // with the highest SelectedInventory.State come first, and items without a
                // selected inventory, whose nullable key is null, sort last. Later additions to
                // BomItems appear only after the next rebuild.
                ViewList = new()
                {
                    Source = OrderRepository.SelectedOrder.BomItems
                        .OrderByDescending(c => c.SelectedInventory?.State)
                        .ToList()
                };
                CurrentPage = 1;
                ItemPerPage = ViewManger.ItemsPerPage;
                // The page count uses the full BomItems count, placeholder included, before any
                // filtering.
                TotalPages = CalculateTotalPages(OrderRepository.SelectedOrder.BomItems.Count);
                ViewList.Filter += View_Filter;
                PreviousPageEnabled = false;
                // The result of CanExecute is discarded here and at the other call sites below.
                NextPageCommand.CanExecute(null);
                AfterLoaded?.Invoke(this);
            }
            catch (Exception)
            {
                // Any failure while loading the order's BOM or rebuilding the view ends in a fixed
                // message. The progress bar and the state set above stay as they are.
                _dialogSerivce.ShowMessage("Błąd podczas ładowania okna");
            }
        }

        /// <summary>
        /// Orders marked for traceability go straight to the serial-number choice view, in issue
        /// rather than correction mode; with no selected order nothing happens.
        /// </summary>
        private void AfterLoad(object obj)
        {
            if (OrderRepository.SelectedOrder?.Traceability == true)
            {
                IssueChoiceSnViewModel issueChoiceSnViewModel = Ioc.Default.GetRequiredService<IssueChoiceSnViewModel>();
                issueChoiceSnViewModel.IsCorrectionView = false;
                _navigationService.SetViewCommand.Execute("IssueChoiceSnView");
            }
        }

        /// <summary>
        /// Undoes what Loaded puts on the shell: it removes the top-bar toggle and closes the
        /// keyboard. MakeIssueDoc calls it directly before calling Loaded again.
        /// </summary>
        private void Unloaded()
        {
            var shellViewModel = Ioc.Default.GetService<IShellViewModel>();
            shellViewModel.ExtraButtonOnTopBar = null;
            _keyboardServices.CloseKeyboard();
        }

        /// <summary>
        /// Toggles between the paged card view and the full list view by rebuilding ViewList from
        /// the current view's unfiltered source, then flips _isCardView. Callers that set
        /// _isCardView to true first force the card-to-list branch.
        /// </summary>
        private void SwitchView()
        {
            if (_isCardView)
            {
                _buttonDescription.VectorIconPath = "M3,11H11V3H3M3,21H11V13H3M13,21H21V13H13M13,3V11H21V3";
                // SourceCollection is the unfiltered source, so items hidden by paging or search
                // still move across. The last element is removed as the placeholder, the place
                // where the list-to-card branch below appends one.
                var sourceFromViewList = ViewList.View.SourceCollection.Cast<BomItem>().ToList();
                sourceFromViewList.RemoveAt(sourceFromViewList.Count - 1);
                ViewList = new() { Source = sourceFromViewList };
                CurrentPage = 1;
                // ItemPerPage equals the item count, so every item fits on page 1. Only
                // ProductFilter is attached here, not View_Filter.
                ItemPerPage = sourceFromViewList.Count;
                ChangeTextSearch = "";
                ViewList.Filter += ProductFilter;
                // DirectSort is cleared so that ChangedSortType flips it to true, and the list
                // opens sorted ascending by product name.
                DirectSort = false;
                ChangedSortType();
                ListViewVisibility = Visibility.Visible;
            }
            else
            {
                _buttonDescription.VectorIconPath = "M9,5V9H21V5M9,19H21V15H9M9,14H21V10H9M4,9H8V5H4M4,19H8V15H4M4,14H8V10H4V14Z";
                var sourceFromViewList = ViewList.View.SourceCollection.Cast<BomItem>().ToList();
                // Coming back, the items are resorted by stock state and a fresh placeholder
                // BomItem is appended. It is a new object, not the placeholder kept in the order's
                // BomItems.
                sourceFromViewList = sourceFromViewList.OrderByDescending(x => x.SelectedInventory?.State).ToList();
                sourceFromViewList.Add(new BomItem() { BomItemState = BomItemState.New });
                ViewList = new() { Source = sourceFromViewList };
                CurrentPage = 1;
                ItemPerPage = ViewManger.ItemsPerPage;
                ViewList.Filter -= ProductFilter;
                TotalPages = CalculateTotalPages(sourceFromViewList.Count);
                ViewList.Filter += View_Filter;
                PreviousPageEnabled = false;
                NextPageCommand.CanExecute(null);
                ListViewVisibility = Visibility.Collapsed;
            }
            // The flag is flipped only after the branch has run, because each branch reads the old
            // value.
            _isCardView = !_isCardView;
            // The same button object is handed to the shell again after its icon has changed.
            var shellViewModel = Ioc.Default.GetService<IShellViewModel>();
            shellViewModel.ExtraButtonOnTopBar = _buttonDescription;
        }

        /// <summary>
        /// Asks for confirmation, builds the issue document through IBomService off the UI thread,
        /// shows the service's message and reloads the screen.
        /// </summary>
        private async Task MakeIssueDoc()
        {
            // LastDocumentInfo is emptied before any early return, so a cancelled or failed run
            // leaves it empty.
            LastDocumentInfo = new List<object>();
            if (_dialogSerivce.IsDialogOpen)
                return;
            var resultDialog = _dialogSerivce.ShowDialog(new DialogParams()
            { DialogButtons = DialogButtons.YesNo, Text = LanguageManager.CommonManager.WantToCreateDocument });
            // Only an explicit No cancels; any other dialog result goes on.
            if (resultDialog == DialogResult.No)
                return;
            if (OrderRepository.SelectedOrder.BomItems == null)
            {
                _dialogSerivce.ShowMessage(LanguageManager.CommonManager.NoProductsAreIndicated);
                return;
            }
            // While the document is being made, navigation, logout and the top-bar toggle are
            // turned off. They are turned back on after the message below.
            ProgressBarText = LanguageManager.CommonManager.TheDocumentIsBeingIssued ?? "";
            ProgressBarVisibility = Visibility.Visible;
            var shellViewModel = Ioc.Default.GetRequiredService<IShellViewModel>();
            shellViewModel.NaviagtionButtonsEnabled = false;
            shellViewModel.IsLogoutEnabled = false;
            shellViewModel.ExtraButtonOnTopBar.Visibility = Visibility.Hidden;

            // In Second, the open item's total is first set to its deliveries' sum, so it matches
            // the per-delivery quantities edited on screen.
            if (InventoryIssueViewState == InventoryIssueViewState.Second && SelectedItem != null)
            {
                SelectedItem.QuantityToRelease = SelectedItem.Deliveries.Sum(c => c.QuantityToRelease);
            }

            // Task.Run moves the service call to a thread-pool thread. Only a
            // MakeInventoryDocumentParam with StockDocKind.IN is passed, not the items. Item1
            // carries the success flag and the user message, and Item2 carries the document info.
            var result = await Task.Run(() => _bomService.MakeInventoryDocument(new MakeInventoryDocumentParam(StockDocKind.IN)));
            ProgressBarVisibility = Visibility.Collapsed;
            if (result.Item1.IsSuccess)
            {
                LastDocumentInfo = result.Item2;
                AfterCreateDocument?.Invoke(LastDocumentInfo);
            }

            // The service's message is shown whether the document succeeded or not.
            _dialogSerivce.ShowMessage(result.Item1.MessageToUser);

            shellViewModel.NaviagtionButtonsEnabled = true;
            shellViewModel.IsLogoutEnabled = true;
            shellViewModel.ExtraButtonOnTopBar.Visibility = Visibility.Visible;

            // Unloaded followed by Loaded returns the screen to New in card view, with the order's
            // BOM values refreshed.
            Unloaded();
            Loaded();
        }

        /// <summary>
        /// Leaves exactly one delivery of SelectedItem selected. This matters because
        /// SelectedDelivery uses SingleOrDefault and yields null when several are selected. A
        /// non-Delivery argument, such as null from an empty list, changes nothing.
        /// </summary>
        private void SelectDelivery(object arg)
        {
            if (arg is Models.Delivery.Delivery delivery)
            {
                foreach (var itemDelivery in SelectedItem.Deliveries)
                {
                    itemDelivery.IsSelected = false;
                }

                delivery.IsSelected = true;
                // SelectedDelivery is computed and has no notification of its own, so it is raised
                // by name after the flags change.
                OnPropertyChanged("SelectedDelivery");
            }
        }

        /// <summary>
        /// From the First state, SetInventory and GetDeliveries apply the chosen InventoryState to
        /// SelectedItem. InventoryStateButtonPressed then takes its First branch back to the BOM
        /// list, and the item's quantity is reset to 0 last.
        /// </summary>
        private void SelectInventory(object arg)
        {
            if (SelectedItem == null)
                return;
            if (arg is not InventoryState inventoryState)
                return;
            _bomRepository.SetInventory(SelectedItem, inventoryState);
            _bomRepository.GetDeliveries(SelectedItem, inventoryState.InventoryID);
            InventoryStateButtonPressed();
            SelectedItem.QuantityToRelease = 0;
        }

        /// <summary>
        /// Toggles between the BOM list (New) and the selected item's deliveries (Second), and a
        /// press in First also opens the deliveries. Errors are swallowed, and SelectedDelivery is
        /// raised in every case.
        /// </summary>
        private void DeliveryButtonPressed(object arg)
        {
            if (_dialogSerivce.IsDialogOpen)
                return;
            try
            {
                if (InventoryIssueViewState == InventoryIssueViewState.Second)
                {
                    // Going back, the list is the order's BomItems sorted as in Loaded, and the
                    // page saved on the way in is restored.
                    var result = OrderRepository.SelectedOrder.BomItems.OrderByDescending(c => c.SelectedInventory?.State).ToList();
                    if (!_isCardView)
                        ListViewVisibility = Visibility.Visible;
                    var shellViewModel = Ioc.Default.GetService<IShellViewModel>();
                    shellViewModel.ExtraButtonOnTopBar.Visibility = Visibility.Visible;
                    ViewList = new() { Source = result };
                    ChangeTextSearch = "";
                    CurrentPage = _lastActviePage;
                    ItemPerPage = ViewManger.ItemsPerPage;
                    TotalPages = CalculateTotalPages(OrderRepository.SelectedOrder.BomItems.Count);
                    ViewList.Filter += View_Filter;
                    if (_lastActviePage == 1)
                        PreviousPageEnabled = false;
                    NextPageCommand.CanExecute(null);
                    InventoryIssueViewState = InventoryIssueViewState.New;
                    if (SelectedItem != null)
                    {
                        // A bool argument of false keeps the deliveries as they are and leaves the
                        // item's total unchanged. True, or any non-bool argument, copies the
                        // deliveries' sum into the item and clears the delivery selection.
                        if (arg is bool actionType)
                        {
                            if (actionType)
                            {
                                SelectedItem.QuantityToRelease = SelectedItem.Deliveries.Sum(c => c.QuantityToRelease);
                                foreach (var item in SelectedItem.Deliveries.Where(x => x.IsSelected))
                                    item.IsSelected = false;
                            }
                        }
                        else
                        {
                            SelectedItem.QuantityToRelease = SelectedItem.Deliveries.Sum(c => c.QuantityToRelease);
                            foreach (var item in SelectedItem.Deliveries.Where(x => x.IsSelected))
                                item.IsSelected = false;
                        }
                    }
                    // Back in the list view, the BOM list is rebuilt as SwitchView builds it: no
                    // placeholder, one page, the product filter.
                    if (!_isCardView)
                    {
                        _isCardView = true;
                        SwitchView();
                    }
                }
                else
                {
                    if (SelectedItem != null)
                    {

                        // Entering Second saves the BOM page, pages the deliveries from 1, then
                        // spreads the item's current total over its deliveries.
                        InventoryIssueViewState = InventoryIssueViewState.Second;
                        if (!_isCardView)
                            ListViewVisibility = Visibility.Collapsed;
                        var shellViewModel = Ioc.Default.GetService<IShellViewModel>();
                        shellViewModel.ExtraButtonOnTopBar.Visibility = Visibility.Hidden;

                        ViewList = new() { Source = SelectedItem?.Deliveries };
                        _lastActviePage = CurrentPage;
                        CurrentPage = 1;
                        ItemPerPage = ViewManger.ItemsPerPage;
                        TotalPages = CalculateTotalPages(SelectedItem.Deliveries.Count);
                        // FillBomItemDeliveries runs while the old delivery selection is still
                        // set, so previously selected deliveries are handled first. Only then is
                        // the selection cleared and the first delivery selected.
                        FillBomItemDeliveries(SelectedItem);
                        foreach (var item in SelectedItem.Deliveries.Where(x => x.IsSelected))
                            item.IsSelected = false;
                        SelectDelivery(SelectedItem.Deliveries.FirstOrDefault());
                    }
                }
                // The list view pages nothing and keeps its product filter alone.
                if (_isCardView || InventoryIssueViewState != InventoryIssueViewState.New)
                    ViewList.Filter += View_Filter;
                NextPageCommand.CanExecute(null);
            }
            catch { }
            OnPropertyChanged("SelectedDelivery");
        }

        /// <summary>
        /// Toggles between the BOM list (New) and the selected item's inventory states (First), and
        /// a press in Second also opens the inventory states. It requires the IssueInventoryChange
        /// permission; without it the user sees the NoPermission message and nothing changes.
        /// </summary>
        private void InventoryStateButtonPressed()
        {
            if (!_usersRepository.IsPermitted<bool>(permission => permission.IssueInventoryChange, false))
            {
                _dialogSerivce.ShowMessage(LanguageManager.CommonManager.NoPermission ?? "");
                return;
            }

            if (_dialogSerivce.IsDialogOpen)
            {
                return;
            }

            if (InventoryIssueViewState == InventoryIssueViewState.First)
            {
                // Returning to New fetches BomItems if they were never loaded, and adds a
                // placeholder when none is in state New.
                if (OrderRepository.SelectedOrder.BomItems == null)
                    OrderRepository.SelectedOrder.BomItems =
                        new System.Collections.ObjectModel.ObservableCollection<BomItem>(_bomRepository.GetBomItems(OrderRepository.SelectedOrder.ID));
                var result = OrderRepository.SelectedOrder.BomItems.OrderByDescending(c => c.SelectedInventory?.State).ToList();
                if (OrderRepository.SelectedOrder.BomItems.All(c => c.BomItemState != BomItemState.New))
                {
                    OrderRepository.SelectedOrder.BomItems.Add(new() {BomItemState = BomItemState.New});
                }
                if (!_isCardView)
                    ListViewVisibility = Visibility.Visible;
                var shellViewModel = Ioc.Default.GetService<IShellViewModel>();
                shellViewModel.ExtraButtonOnTopBar.Visibility = Visibility.Visible;
                ChangeTextSearch = "";
                ViewList = new() { Source = result };
                CurrentPage = _lastActviePage;
                ItemPerPage = ViewManger.ItemsPerPage;
                TotalPages = CalculateTotalPages(OrderRepository.SelectedOrder.BomItems.Count);
                InventoryIssueViewState = InventoryIssueViewState.New;
                if (SelectedItem != null)
                {
                    foreach (var item in SelectedItem.Deliveries.Where(x => x.IsSelected))
                        item.IsSelected = false;
                }
                // Setting _isCardView to true makes SwitchView take its card-to-list branch and
                // flip the flag back to false. The list view is then rebuilt from the new source
                // with its product filter.
                if (!_isCardView)
                {
                    _isCardView = true;
                    SwitchView();
                }
            }
            else
            {
                if (SelectedItem != null)
                {
                    InventoryIssueViewState = InventoryIssueViewState.First;
                    if (!_isCardView)
                        ListViewVisibility = Visibility.Collapsed;
                    var shellViewModel = Ioc.Default.GetService<IShellViewModel>();
                    shellViewModel.ExtraButtonOnTopBar.Visibility = Visibility.Hidden;
                    ViewList = new()
                    {
                        Source = SelectedItem?.InventoryStates
                    };
                    // The current page is saved for the way back before the inventory states are
                    // paged from 1.
                    _lastActviePage = CurrentPage;
                    CurrentPage = 1;
                    ItemPerPage = ViewManger.ItemsPerPage;
                    TotalPages = CalculateTotalPages(SelectedItem.InventoryStates.Count());
                    foreach (var item in SelectedItem.Deliveries.Where(x => x.IsSelected))
                        item.IsSelected = false;
                }
            }

            if (_isCardView || InventoryIssueViewState != InventoryIssueViewState.New)
                ViewList.Filter += View_Filter;
            NextPageCommand.CanExecute(null);
            OnPropertyChanged("SelectedDelivery");
        }

        /// <summary>
        /// In New, the item grows by one unit without a stock check. In Second, the item and the
        /// selected delivery grow together, keeping the item equal to its deliveries' sum, by one
        /// unit or by what is left below the delivery's ProductState if that is less. A delivery
        /// within 0.00001 of its ProductState, or above it, takes no more.
        /// </summary>
        private void AddUnitQty(object param)
        {
            if (param is BomItem bomItem)
            {
                switch (InventoryIssueViewState)
                {
                    case InventoryIssueViewState.New:
                        bomItem.QuantityToRelease += 1;
                        break;
                    case InventoryIssueViewState.Second:
                        if (SelectedDelivery != null)
                        {
                            // Example: with ProductState 5 and 4.5 already queued, the step is
                            // 0.5, so the item and the delivery both grow by 0.5. At 5 the step is
                            // 0 and nothing changes.
                            var step = Math.Min(1, SelectedDelivery.ProductState - SelectedDelivery.QuantityToRelease);
                            if (step > 0.00001)
                            {
                                bomItem.QuantityToRelease += step;
                                SelectedDelivery.QuantityToRelease += step;
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// In Second, decrements both the item and its first selected delivery by one unit, or by
        /// what the delivery holds if that is less, unless the delivery is already at zero within
        /// 0.000001. In New, only the item is decremented, never below zero.
        /// </summary>
        private void MinusUnitQty(object param)
        {
            if (param is BomItem bomItem)
            {
                if (InventoryIssueViewState == InventoryIssueViewState.Second)
                {
                    // The delivery is the first selected one of the item passed in, not the one
                    // SelectedDelivery returns.
                    Models.Delivery.Delivery delivery = bomItem.Deliveries.FirstOrDefault(x => x.IsSelected == true);
                    if (delivery != null && delivery.QuantityToRelease > 0.000001)
                    {
                        var step = Math.Min(1, delivery.QuantityToRelease);
                        bomItem.QuantityToRelease -= step;
                        delivery.QuantityToRelease -= step;
                    }
                }
                if (InventoryIssueViewState == InventoryIssueViewState.New)
                {
                    bomItem.QuantityToRelease = Math.Max(0, bomItem.QuantityToRelease - 1);
                }
            }
            else if (InventoryIssueViewState == InventoryIssueViewState.Second && SelectedItem != null)
                if (SelectedDelivery != null && SelectedDelivery.QuantityToRelease > 0.000001)
                {
                    // Without a BomItem argument, Second falls back to SelectedItem and
                    // SelectedDelivery, which is null when several deliveries are selected.
                    // Example: a delivery holding 0.4 gives a step of 0.4, so the delivery drops
                    // to 0 and the item drops by 0.4.
                    var step = Math.Min(1, SelectedDelivery.QuantityToRelease);
                    SelectedItem.QuantityToRelease -= step;
                    SelectedDelivery.QuantityToRelease -= step;
                }
        }

        /// <summary>
        /// Makes param the only selected BOM item of the order; AddDeliverySet and FillBom in
        /// Second find it through IsSelected. Null clears the selection, and other argument types
        /// change nothing. An open numeric keyboard is pointed at the new item.
        /// </summary>
        private void SelectBomItem(object param)
        {
            if (_dialogSerivce.IsDialogOpen) return;
            try
            {
                if (param is BomItem bomItem)
                {
                    // The flags are cleared across the whole order, not just the current page.
                    foreach (var item in OrderRepository.SelectedOrder.BomItems.Where(x => x.IsSelected))
                    {
                        item.IsSelected = false;
                    }
                    SelectedItem = bomItem;
                    SelectedItem.IsSelected = true;
                    if (_numericKeyboardServices.IsNumericKeyboardOpen)
                    {
                        _numericKeyboardServices.Show(bomItem);
                    }
                }
                if (param == null)
                {
                    if (SelectedItem != null)
                    {
                        SelectedItem.IsSelected = false;
                    }
                    SelectedItem = null;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens AddProductView only when AttachProductToBom is permitted. Otherwise it returns
        /// without a message.
        /// </summary>
        private void ShowProductsDialog()
        {
            if (!_usersRepository.IsPermitted<bool>(c => c.AttachProductToBom, true))
                return;
            _navigationService.SetViewCommand.Execute("AddProductView");
        }

        /// <summary>
        /// Moves paging to the page of the item with the same Id. The page comes from the item's
        /// index in the list as it is shown (ViewList, which pages it), and -1 means no page was
        /// found.
        /// </summary>
        private void FindPageForBomItem(object arg)
        {
            try
            {
                if (arg is BomItem item)
                {
                    // The argument is matched by Id, so a different instance with the same Id
                    // still finds the order's own object. That object is then looked up in the
                    // unfiltered SourceCollection, and IndexOf gives -1 when the current list does
                    // not hold it.
                    BomItem bomItem = OrderRepository.SelectedOrder.BomItems.FirstOrDefault(x => x.Id == item.Id);
                    if (bomItem == null)
                        return;
                    int itemIndex = ViewList.View.SourceCollection.OfType<BomItem>().ToList().IndexOf(bomItem);
                    var page = FindItemPage(itemIndex);
                    if (page != -1)
                    {
                        // The page change and the refresh run on the UI thread through the
                        // application dispatcher.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            CurrentPage = page;
                            ViewList.View.Refresh();
                            NextPageCommand.CanExecute(null);
                            PreviousPageCommand.CanExecute(null);
                        });
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Each call flips DirectSort and rebuilds ViewList from the current unfiltered source:
        /// ascending by product name when true, descending when false. ProductFilter is reattached
        /// and the search text cleared, which refreshes the new view. Only one of the two blocks
        /// runs, since DirectSort does not change between them.
        /// </summary>
        private void ChangedSortType()
        {
            DirectSort = !DirectSort;
            if (DirectSort)
            {
                ViewList = new()
                {
                    Source = ViewList.View.SourceCollection.Cast<BomItem>().OrderBy(x => x.Product.ItemName)
                };
                ViewList.Filter += ProductFilter;
                ChangeTextSearch = "";
            }
            if (!DirectSort)
            {
                ViewList = new()
                {
                    Source = ViewList.View.SourceCollection.Cast<BomItem>().OrderByDescending(x => x.Product.ItemName)
                };
                ViewList.Filter += ProductFilter;
                ChangeTextSearch = "";
            }
        }

        /// <summary>
        /// Accepts every item while the search text is empty, and accepts any item that is not a
        /// BomItem.
        /// </summary>
        private void ProductFilter(object sender, FilterEventArgs e)
        {
            if (string.IsNullOrEmpty(ChangeTextSearch))
            {
                e.Accepted = true;
                return;
            }

            if (e.Item is not BomItem obj)
            {
                e.Accepted = true;
                return;
            }

            // Both sides go through ToUpper, so the name match ignores case: a search for "bolt"
            // finds "Bolt M8".
            if (obj.Product.ItemName.ToUpper().Contains(ChangeTextSearch.ToUpper()))
                e.Accepted = true;
            else
                e.Accepted = false;
        }

        /// <summary>
        /// Opens the numeric dialog for a number of sets, with Add as Yes and Subtract as No. In
        /// New the handler is AddBomSet for the whole order, and in Second it is AddDeliverySet for
        /// the selected delivery. First does nothing. Second is refused with a message when the
        /// order's MaterialFlushMethod is Automatically.
        /// </summary>
        public void AddSet()
        {
            if (_dialogSerivce.IsDialogOpen)
                return;
            ICommand command;
            switch (InventoryIssueViewState)
            {
                case InventoryIssueViewState.New:
                    command = new RelayCommand<object>(AddBomSet);
                    break;
                case InventoryIssueViewState.First:
                    return;
                case InventoryIssueViewState.Second:
                    if (OrderRepository.SelectedOrder.MaterialFlushMethod == MaterialFlushMethod.Automatically)
                    {
                        _dialogSerivce.ShowMessage(LanguageManager.CommonManager.OrderInAutomaticMode ?? "");
                        return;
                    }
                    command = new RelayCommand<object>(AddDeliverySet);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // The chosen command receives the dialog's ReturnParameters: TextValue is parsed
            // there, and DialogResult decides between adding and subtracting.
            _dialogSerivce.ShowDialogForProperty(new DialogParams()
                {
                    DialogButtons = DialogButtons.YesNo, YesButtonText = LanguageManager.CommonManager.Add,
                    NoButtonText = LanguageManager.CommonManager.Subtract, Text = string.Empty, TextLength = 7,
                    WindowMargin = new(){Right = 0, Bottom = 0}, Resolution = _settingsService.GetSettingResolution(),
                    LabelVisibility = Visibility.Visible, LabelText = LanguageManager.CommonManager.GiveNumberOfSet
                },
                command, _numericKeyboardServices.ShowNumericKeyboardCommand,
                _keyboardServices.SetFocusedControlCommand);
        }

        /// <summary>
        /// Adds or subtracts a number of sets across every BOM item, each item moving by its
        /// UnitQTY times that number, then redistributes the totals over the deliveries.
        /// </summary>
        private void AddBomSet(object arg)
        {
            if (arg is ReturnParameters returnParameters)
            {
                // Commas become dots and the text is read as invariant, so either mark parses as
                // the decimal separator whatever the culture. Text that does not parse changes
                // nothing, but the keyboard is still closed.
                var correctValue = double.TryParse(returnParameters.TextValue.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out var numberOfSet);
                if (correctValue)
                {
                    // The parsed value is rounded to 4 decimals, so 1.23456 sets becomes 1.2346.
                    numberOfSet = Math.Round(numberOfSet, 4);
                    // The stock check applies only when adding on an order whose
                    // MaterialFlushMethod is Automatically. Each non-placeholder item must keep
                    // its queued quantity plus UnitQTY times the sets within its selected State,
                    // which counts as 0 without a selected inventory.
                    if (returnParameters.DialogResult == DialogResult.Yes)
                        if (OrderRepository.SelectedOrder.MaterialFlushMethod == MaterialFlushMethod.Automatically)
                        {
                            if (OrderRepository.SelectedOrder.BomItems
                                .Where(d => d.BomItemState != BomItemState.New)
                                .TrueForEach(item => item.QuantityToRelease + (double) item.UnitQTY * numberOfSet <=
                                                     (double) (item.SelectedInventory?.State ?? 0)) == false)
                            {
                                // The largest whole number of sets the stock left after the queued
                                // quantities allows. Example: State 10 with 1 queued and UnitQTY 3
                                // gives 3, and State 8 with UnitQTY 2 gives 4; the minimum, 3,
                                // floors to 3, and a stock already used up gives 0.
                                var minCalculateQuantity = OrderRepository.SelectedOrder.BomItems
                                    .Where(d => d.BomItemState != BomItemState.New)
                                    .Min(d => ((d.SelectedInventory?.State ?? 0) - (decimal) d.QuantityToRelease) / d.UnitQTY);
                                minCalculateQuantity = Math.Max(0, Math.Floor(minCalculateQuantity));
                                _dialogSerivce.ShowMessage(
                                    $"{LanguageManager.CommonManager.ThereAreNoStocksToDeliverTheIndicatedNumberOfSets}\n" +
                                    $"{LanguageManager.CommonManager.TheMaximumNumberOfSetsToBeIssued}: {minCalculateQuantity}");
                                return;
                            }
                        }

                    // The loop covers every item in the order, the placeholder included.
                    // Subtracting clamps at 0: 2 queued minus UnitQTY 1.5 times 2 sets gives 0,
                    // not -1.
                    foreach (var item in OrderRepository.SelectedOrder.BomItems)
                    {
                        if (returnParameters.DialogResult == DialogResult.Yes)
                        {
                            item.QuantityToRelease += (double) item.UnitQTY * numberOfSet;
                        }
                        else if (returnParameters.DialogResult == DialogResult.No)
                        {
                            if (item.QuantityToRelease -
                                Convert.ToDouble(item.UnitQTY * (decimal) numberOfSet) <= 0)
                            {
                                item.QuantityToRelease = 0;
                            }
                            else
                                item.QuantityToRelease -= ((double) item.UnitQTY * numberOfSet);
                        }
                    }

                    // FillBomItemsDeliveries then resets each item's total to what its deliveries
                    // hold. An item with no deliveries ends at 0, and a rise its deliveries do not
                    // absorb is trimmed.
                    FillBomItemsDeliveries(OrderRepository.SelectedOrder.BomItems);
                }
            }
            // The keyboard is closed on every path except the early return for missing stock.
            _numericKeyboardServices.Close();
        }

        /// <summary>
        /// Moves the selected delivery of the selected BOM item by UnitQTY times a whole number of
        /// sets, and moves the item's total by the delivery's actual change.
        /// </summary>
        private void AddDeliverySet(object arg)
        {
            if (arg is ReturnParameters returnParameters)
            {
                // Unlike AddBomSet, only whole numbers parse here, so 1.5 changes nothing, though
                // the keyboard is still closed.
                var correctValue = int.TryParse(returnParameters.TextValue, out var numberOfSet);
                if (correctValue)
                {
                    BomItem item =  OrderRepository.SelectedOrder.BomItems.FirstOrDefault(c => c.IsSelected);
                    // Without a selected delivery, the method returns before the keyboard is
                    // closed.
                    var delivery = item.Deliveries.FirstOrDefault(c => c.IsSelected);
                    if (delivery is null)
                        return;
                    double numbers = (double)item.UnitQTY * numberOfSet;
                    if (returnParameters.DialogResult == DialogResult.Yes)
                    {
                        var prevValue = delivery.QuantityToRelease;
                        delivery.QuantityToRelease += numbers;
                        item.QuantityToRelease += delivery.QuantityToRelease - prevValue;
                    }
                    else if (returnParameters.DialogResult == DialogResult.No)
                    {
                        var prevValue = delivery.QuantityToRelease;
                        // Subtracting never takes the delivery below zero.
                        delivery.QuantityToRelease = Math.Max(0, delivery.QuantityToRelease - numbers);
                        // Example: with a delivery of 2, UnitQTY 1.5 and 3 sets subtracted, the
                        // delivery clamps to 0, so the item drops by 2, not 4.5.
                        item.QuantityToRelease += delivery.QuantityToRelease - prevValue;
                    }
                }

            }
            _numericKeyboardServices.Close();
        }

        /// <summary>
        /// Sets each item's quantity to what is still to collect, QTYPlanned minus the selected
        /// inventory's QtyCollected, capped at that inventory's State, then spreads the totals over
        /// the deliveries. New and First cover all items, while Second covers only the selected
        /// one.
        /// </summary>
        public void FillBom()
        {

            IEnumerable<BomItem> bomItems = OrderRepository.SelectedOrder.BomItems;
            switch(InventoryIssueViewState)
            {
                case InventoryIssueViewState.New:
                    break;
                case InventoryIssueViewState.Second:
                    bomItems = OrderRepository.SelectedOrder.BomItems.Where(c => c.IsSelected);
                    break;
            }
            foreach (var item in bomItems)
            {
                // Items with no selected inventory or a State of 0 or less keep their quantity
                // here, but they still pass through FillBomItemsDeliveries.
                if (item != null && item.SelectedInventory?.State > 0)
                {
                    // Example: planned 10 and collected 3 with State 5 gives 5, while State 20
                    // gives 7.
                    double sum = (double)item.QTYPlanned - (double)item.SelectedInventory.QtyCollected;
                    if (sum >= (double) item.SelectedInventory?.State)
                        item.QuantityToRelease = (double) item.SelectedInventory?.State;
                    else
                    {
                        item.QuantityToRelease = sum;
                    }
                }
            }
            FillBomItemsDeliveries(bomItems);
        }

        /// <summary>
        /// Brings the deliveries in line with the item's QuantityToRelease by adding or removing
        /// the gap between the item and the deliveries' sum, selected deliveries first. With
        /// forSelected, the unselected deliveries are left alone. The finally block then sets the
        /// item's total to the deliveries' sum on every path, including a return or an exception.
        /// </summary>
        public void FillBomItemDeliveries(BomItem item, bool forSelected = false)
        {
            try
            {
                var availableQuantity = item.QuantityToRelease - item.Deliveries.Sum(x => x.QuantityToRelease);

                // A positive gap goes first to the selected deliveries, which have no ProductState
                // limit here. The unselected deliveries are then filled up to their ProductState.
                if (availableQuantity > 0)
                {
                    foreach (var selectedDelivery in item.Deliveries.Where(x => x.IsSelected == true))
                    {
                        selectedDelivery.QuantityToRelease += availableQuantity;
                        availableQuantity -= selectedDelivery.QuantityToRelease;
                        if (availableQuantity < 0)
                            return;
                    }

                    if (forSelected)
                        return;
                    // Example, with nothing selected: gap 5, delivery A at 1 of ProductState 4,
                    // and B at 0 of 10. A is filled to 4, leaving 2; B takes 2, and the method
                    // returns.
                    foreach (var notSelectedDelivery in item.Deliveries.Where(x => x.IsSelected == false))
                    {
                        if (notSelectedDelivery.QuantityToRelease == notSelectedDelivery.ProductState)
                            continue;

                        if (notSelectedDelivery.QuantityToRelease + availableQuantity >=
                            notSelectedDelivery.ProductState)
                        {
                            availableQuantity = availableQuantity - notSelectedDelivery.ProductState +
                                                notSelectedDelivery.QuantityToRelease;
                            notSelectedDelivery.QuantityToRelease = notSelectedDelivery.ProductState;
                        }
                        else
                        {
                            notSelectedDelivery.QuantityToRelease += availableQuantity;
                            availableQuantity -= notSelectedDelivery.QuantityToRelease;
                            if (availableQuantity <= 0)
                                return;
                        }
                    }
                }
                else
                {
                    // A gap of zero or below is taken back from the selected deliveries first,
                    // then from the unselected ones starting at the last. Deliveries already at 0
                    // are skipped.
                    foreach (var selectedDelivery in item.Deliveries.Where(x => x.IsSelected == true))
                    {
                        if (selectedDelivery.QuantityToRelease == 0)
                            continue;
                        // A selected delivery holding more than the chosen stock location's State
                        // is first cut down to that State, and the cut counts towards the gap.
                        if (item.SelectedInventory?.State != null &&
                            selectedDelivery.QuantityToRelease > (double)item.SelectedInventory?.State)
                        {
                            // Example: with State 5, a delivery at 8 and a gap of -4, cutting the
                            // delivery to 5 leaves a gap of -1, and the delivery ends at 4.
                            availableQuantity = Math.Min(0, availableQuantity + selectedDelivery.QuantityToRelease - (double)item.SelectedInventory?.State);
                            selectedDelivery.QuantityToRelease = (double)item.SelectedInventory?.State;
                        }
                        var newQty = availableQuantity + selectedDelivery.QuantityToRelease;
                        if (newQty > 0)
                        {
                            selectedDelivery.QuantityToRelease = newQty;
                            availableQuantity = 0;
                            break;
                        }
                        else
                        {
                            selectedDelivery.QuantityToRelease = 0;
                            availableQuantity = newQty;
                        }
                    }

                    if (forSelected)
                    {
                        return;
                    }

                    // Example: item total 3 with selected A at 2, unselected B at 4 and C at 1, so
                    // the gap is -4. A drops to 0, leaving -2. C is taken next and drops to 0,
                    // leaving -1, and B ends at 3.
                    foreach (var notSelectedDelivery in item.Deliveries.Where(x => x.IsSelected == false).Reverse())
                    {
                        if (notSelectedDelivery.QuantityToRelease == 0)
                            continue;
                        if (item.SelectedInventory?.State != null &&
                            notSelectedDelivery.QuantityToRelease > (double)item.SelectedInventory?.State)
                        {
                            availableQuantity = Math.Min(0, availableQuantity + notSelectedDelivery.QuantityToRelease - (double)item.SelectedInventory?.State);
                            notSelectedDelivery.QuantityToRelease = (double)item.SelectedInventory?.State;
                        }
                        var newQty = availableQuantity + notSelectedDelivery.QuantityToRelease;
                        if (newQty > 0)
                        {
                            notSelectedDelivery.QuantityToRelease = newQty;
                            return;
                        }
                        else
                        {
                            availableQuantity += notSelectedDelivery.QuantityToRelease;
                            notSelectedDelivery.QuantityToRelease = 0;
                            if (newQty == 0)
                                return;
                        }
                    }
                }
            }
            finally
            {
                item.QuantityToRelease = item.Deliveries.Sum(c => c.QuantityToRelease);
            }
        }

        /// <summary>
        /// Applies FillBomItemDeliveries to each item in turn and passes forSelected through. An
        /// item that throws stops the loop, because the per-item method has only a finally.
        /// </summary>
        public void FillBomItemsDeliveries(IEnumerable<BomItem> bomItems, bool forSelected = false)
        {
            foreach (var item in bomItems)
                FillBomItemDeliveries(item, forSelected);
        }

        public IssueInventoryView View { get; set; }

        /// <summary>
        /// Raises a change on every set, even when the same item is assigned again.
        /// </summary>
        public BomItem SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                    OnPropertyChanged("SelectedItem");
            }
        }

        /// <summary>
        /// Chosen in Loaded from the resolution setting. Its ItemsPerPage sizes every card-view and
        /// state page.
        /// </summary>
        public IViewManager ViewManger
        {
            get => _viewManger;
            set
            {
                _viewManger = value;
                OnPropertyChanged("ViewManger");
            }
        }

        /// <summary>
        /// The screen mode: New is the BOM list, First the selected item's inventory states, and
        /// Second its deliveries. The two button handlers move it away from New, and Loaded puts it
        /// back.
        /// </summary>
        public InventoryIssueViewState InventoryIssueViewState
        {
            get => _inventoryIssueViewState;
            set
            {
                _inventoryIssueViewState = value;
                OnPropertyChanged("InventoryIssueViewState");
            }
        }

        /// <summary>
        /// Set here only by ListViewVisibility, always as its opposite.
        /// </summary>
        public Visibility PageNextItem
        {
            get => _pageNextItem;
            set
            {
                _pageNextItem = value;
                OnPropertyChanged("PageNextItem");
            }
        }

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

        public bool DirectSort
        {
            get => _directSort;
            set
            {
                _directSort = value;
                OnPropertyChanged("DirectSort");
            }
        }

        public PresentationBomItem ModePresentation
        {
            get => _modePresentation;
            set
            {
                _modePresentation = value;
                OnPropertyChanged("ModePresentation");
            }
        }

        public Visibility VisbilityKeyboardButton
        {
            get => _visbilityKeyboardButton;
            set
            {
                _visbilityKeyboardButton = value;
                OnPropertyChanged("VisbilityKeyboardButton");
            }
        }

        public string QuantityToRelease
        {
            get => _quantityToRelease;
            set
            {
                _quantityToRelease = value;
                OnPropertyChanged("QuantityToRelease");
            }
        }

        /// <summary>
        /// Null until the first MakeIssueDoc. After that it is empty from the start of each run
        /// until a successful document fills it with the service's Item2.
        /// </summary>
        public List<object> LastDocumentInfo { get; set; }

        /// <summary>
        /// Computed from SelectedItem's deliveries. It is null when there is no item, no deliveries
        /// list, no selected delivery, or more than one selected, because SingleOrDefault then
        /// throws and the catch returns null.
        /// </summary>
        public Models.Delivery.Delivery SelectedDelivery
        {
            get
            {
                try
                {
                    return SelectedItem?.Deliveries.SingleOrDefault(c => c.IsSelected == true);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// The field is set before ViewList.View.Refresh, so ProductFilter sees the new text.
        /// ViewList must already exist when this is assigned.
        /// </summary>
        public string ChangeTextSearch
        {
            get => _changeTextSearch;
            set
            {
                _changeTextSearch = value;
                ViewList.View.Refresh();
                OnPropertyChanged("ChangeTextSearch");
            }
        }

        /// <summary>
        /// Visible hides the page-next control and Collapsed shows it; Hidden leaves PageNextItem
        /// as it was.
        /// </summary>
        public Visibility ListViewVisibility
        {
            get
            {
                return _listViewVisibility;
            }
            set
            {
                _listViewVisibility = value;
                if (_listViewVisibility == Visibility.Visible)
                    PageNextItem = Visibility.Collapsed;
                else if (_listViewVisibility == Visibility.Collapsed)
                    PageNextItem = Visibility.Visible;
                OnPropertyChanged("ListViewVisibility");
            }
        }
    }
}
