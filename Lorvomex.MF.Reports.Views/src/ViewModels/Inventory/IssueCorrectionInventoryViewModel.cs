/*
 * Shows the selected order's issued bom items that still have uncorrected issue documents and lets
 * the user set correction quantities and then create an inventory-correction document. Loaded
 * picks the layout, then calls RefreshView, which reloads the bom items and documents into
 * BomItems, _documentsToCorrection and the paged ViewList. InventoryStateButtonPressed switches
 * ViewList between the bom item list and the selected item's inventory states, with _viewState
 * recording which one is shown. MakeInventoryDoc sends BomItems and _documentsToCorrection to
 * BomService on a worker thread, then calls Unloaded and Loaded to rebuild the view from fresh
 * data.
 */
using CommunityToolkit.Mvvm.Input;
using Sage.PL.Reports.Keyboard.Interfaces;
using Sage.PL.Reports.Services.Interfaces.Views;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Common.PaginationBase.Commands;
using Lorvomex.MF.Reports.Interface.IDialogBox;
using Lorvomex.MF.Reports.Interface.ILocator;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Interface.IViewModel;
using Lorvomex.MF.Reports.Models;
using Lorvomex.MF.Reports.Models.DialogBox;
using Lorvomex.MF.Reports.Models.Document;
using Lorvomex.MF.Reports.Models.Order;
using Lorvomex.MF.Reports.Models.Site;
using Lorvomex.MF.Reports.Models.Utils;
using Lorvomex.MF.Reports.Views.ViewModels.InventoryDCOD;
using Lorvomex.MF.Reports.Views.Views.Inventory;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace Lorvomex.MF.Reports.Views.ViewModels.Inventory
{
    public class IssueCorrectionInventoryViewModel : Lorvomex.MF.Reports.Common.PaginationBase.PageViewModelBase
    {
        #region Private fields

        // services
        private readonly INumericKeyboardServices _numericKeyboardServices;
        private readonly IUserRepository _userRepository;
        private readonly IDialogService _dialogSerivce;
        private readonly INavigationService _navigationService;

        // models
        private IViewManager _viewManger;

        private BomItem _selectedItem;
        private System.Windows.Visibility _progressBarVisibility;
        private string _progressBarText;
        private PresentationBomItem _modePresentation;
        private System.Windows.Visibility _visbilityKeyboardButton;
        public IssueCorrectionInventoryView View;

        // states
        private InventoryIssueViewState _viewState = InventoryIssueViewState.New;
        /// <summary>
        /// Page of the bom item list to return to when the view leaves the inventory-state list;
        /// set only when that list is opened.
        /// </summary>
        private int _lastActviePage;

        // collections
        private ObservableCollection<BomItem> _bomItems = new ObservableCollection<BomItem>();
        /// <summary>
        /// Issue documents loaded by RefreshView; they are passed unchanged to
        /// MakeInventoryDocument, so they must be loaded before a document is created.
        /// </summary>
        private ObservableCollection<InventoryDocumentDTO> _documentsToCorrection;

        #endregion Private fields

        #region Public Properties

        public ILanguageManager LanguageManager { get; }
        public ISettingsService SettingsService { get; }
        public IBomService BomService { get; }
        public IBomRepository BomRepository { get; }
        public IOrderRepository OrderRepository { get; }
        public IKeyboardServices KeyboardServices { get; }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Stores the services and wires each command to its handler; the three hook delegates
        /// start as null, so nothing runs until a caller assigns them.
        /// </summary>
        public IssueCorrectionInventoryViewModel(INumericKeyboardServices numericKeyboardServices, ILanguageManager languageManager,
            ISettingsService settingsService, IBomService bomService, IBomRepository bomRepository, IOrderRepository orderRepository, IKeyboardServices keyboardServices, IUserRepository userRepository, IDialogService dialogService, INavigationService navigationService)
        {
            _numericKeyboardServices = numericKeyboardServices;
            LanguageManager = languageManager;
            SettingsService = settingsService;
            BomService = bomService;
            BomRepository = bomRepository;
            OrderRepository = orderRepository;
            KeyboardServices = keyboardServices;
            _userRepository = userRepository;
            _dialogSerivce = dialogService;
            _navigationService = navigationService;

            LoadedCommand = new RelayCommand(Loaded);
            UnloadedCommand = new RelayCommand(Unloaded);
            NextPageCommand = new NextPageCommand(this);
            PreviousPageCommand = new PreviousPageCommand(this);
            MakeInventoryDocCommand = new AsyncRelayCommand(MakeInventoryDoc);
            SelectBomItemCommand = new RelayCommand<object>(SelectBomItem);
            // Passes the command parameter straight to the numeric keyboard, which opens for that
            // object.
            ShowNumericKeyBoardCommand = new RelayCommand<object>(x => { _numericKeyboardServices.Show(x); });
            FillQuantitiesCommand = new RelayCommand(FillQuantities);
            RefreshCommand = new RelayCommand(RefreshView);
            InventoryButtonCommand = new RelayCommand(InventoryStateButtonPressed);
            SelectInventoryCommand = new RelayCommand<object>(SelectInventory);
            AddQtyCommand = new RelayCommand<object>(AddQty);
            MinusQtyCommand = new RelayCommand<object>(MinusQty);

            // ViewList starts with an empty source; RefreshView and InventoryStateButtonPressed
            // replace it later.
            ViewList = new CollectionViewSource();
            ViewList.Source = new ObservableCollection<Lorvomex.MF.Reports.Models.Order.BomItem>();
            AfterCreateDocument = null;
            BeforeLoaded = null;
            AfterLoaded = null;
        }

        #endregion Constructors

        #region Commands

        public ICommand LoadedCommand { get; set; }
        public ICommand UnloadedCommand { get; set; }
        public ICommand MakeInventoryDocCommand { get; set; }

        public ICommand ShowNumericKeyBoardCommand { get; private set; }

        public ICommand FillQuantitiesCommand { get; set; }
        public ICommand RefreshCommand { get; set; }
        public ICommand InventoryButtonCommand { get; set; }
        public ICommand SelectInventoryCommand { get; set; }
        public ICommand SelectBomItemCommand { get; set; }
        public ICommand AddQtyCommand { get; set; }
        public ICommand MinusQtyCommand { get; set; }
        public ICommand SelectDeliveryCommand { get; set; }

        #endregion Commands

        #region Delegates

        /// <summary>
        /// Optional hooks: BeforeLoaded and AfterLoaded receive this view model, and
        /// AfterCreateDocument receives LastDocumentInfo after a successful document.
        /// </summary>
        public IssueViewDelegate AfterCreateDocument { get; set; }
        public IssueViewDelegate BeforeLoaded { get; set; }
        public IssueViewDelegate AfterLoaded { get; set; }

        #endregion Delegates

        #region MemberMethods
        /// <summary>
        /// Runs when the view loads and again after each document is created; it resets the state
        /// to the bom item list and recomputes paging.
        /// </summary>
        private void Loaded()
        {
            // The hook runs outside the try below, so an exception thrown in it is not turned into
            // the load error message.
            BeforeLoaded?.Invoke(this);
            // Hide the wait message
            ProgressBarVisibility = System.Windows.Visibility.Collapsed;
            // Show the keyboard button only when no external keyboard is used
            VisbilityKeyboardButton = SettingsService.GetSettingWorkWithExternalKeyboard() ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;

            try
            {
                // Orders with traceability are corrected in the serial number view
                if (OrderRepository.SelectedOrder.Traceability)
                {
                    // Orders with traceability go to the serial number view in correction mode,
                    // and the return skips all loading here.
                    var issueChoiceSnViewModel = CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetRequiredService<IssueChoiceSnViewModel>();
                    issueChoiceSnViewModel.IsCorrectionView = true;
                    _navigationService.SetViewCommand.Execute("IssueChoiceSnView");
                    return;
                }

                ProgressBarVisibility = System.Windows.Visibility.Collapsed;
                // set ViewManager based on resolution
                try
                {
                    // A resolution other than the two cases leaves the previous ViewManger in
                    // place; an exception falls back to the 4:3 manager.
                    switch (SettingsService.GetSettingResolution())
                    {
                        case Resolution.Resolution16_9:
                            ViewManger = new Sage.PL.Reports.Services.Services.Views.ViewManger16x9();
                            break;

                        case Resolution.Resolution4_3:
                            ViewManger = new Sage.PL.Reports.Services.Services.Views.ViewManager4x3();
                            break;
                    }
                }
                catch (Exception)
                {
                    ViewManger = new Sage.PL.Reports.Services.Services.Views.ViewManager4x3();
                }
                ModePresentation = SettingsService.GetSettingPresentationBomItem();

                // Refresh data and fetch tools in each bom item
                _viewState = InventoryIssueViewState.New;
                // RefreshView needs ViewManger for ItemsPerPage, so the manager is set first.
                RefreshView();

                // init pagination and load pages
                PreviousPageEnabled = false;
                CurrentPage = 1;
                ItemPerPage = ViewManger.ItemsPerPage;
                // This counts items whose SelectedInventory has collected quantity, while
                // RefreshView counts items with any such state; RefreshView has already set
                // SelectedInventory for the latter.
                TotalPages = CalculateTotalPages(BomItems.Count(c => c.SelectedInventory?.QtyCollected > 0));
                NextPageCommand.CanExecute(null);
                KeyboardServices.CloseKeyboard();
                AfterLoaded?.Invoke(this);
            }
            catch (Exception)
            {
                // Any failure in loading ends here with one fixed message, and the steps after the
                // failing one are skipped.
                _dialogSerivce.ShowMessage("Błąd podczas ładowania okna");
            }
        }

        /// <summary>
        /// Clears the view's data and closes the numeric keyboard; MakeInventoryDoc calls it before
        /// Loaded to start from an empty state.
        /// </summary>
        private void Unloaded()
        {
            // Setting null and then a new collection raises PropertyChanged twice, so bound
            // controls drop the old items.
            BomItems = null;
            _numericKeyboardServices.Close();
            BomItems = new ObservableCollection<BomItem>();
            SelectedItem = null;
        }

        /// <summary>
        /// Reloads bom items and issue documents for the selected order and rebuilds ViewList; any
        /// exception is swallowed, leaving whatever was assigned before it.
        /// </summary>
        private void RefreshView()
        {
            try
            {
                // With no selected order the view keeps its current data.
                if (OrderRepository.SelectedOrder == null) return;
                // Fetch bom items and documents which are not yet corrected from PL
                OrderRepository.SelectedOrder.BomItems = new ObservableCollection<BomItem>(BomRepository.GetBomItems(OrderRepository.SelectedOrder.ID));
                // The order's bom items are replaced here, so selections held on old item objects
                // are lost.
                _documentsToCorrection = new ObservableCollection<InventoryDocumentDTO>(BomRepository.GetIssueDocummentsForOrder(OrderRepository.SelectedOrder));
                // Take document lines which are not already corrected in WebApp
                var itemsId = _documentsToCorrection.Where(c => c.IsCorrection == false).
                    Select(inventoryDocumentDto => inventoryDocumentDto.BomLineID).Distinct().ToList();

                // Each item with any collected quantity gets its first such inventory state as
                // SelectedInventory; items without one keep the value from the repository.
                foreach (var bomItem in OrderRepository.SelectedOrder.BomItems.Where(c => c.InventoryStates.Any(z=>z.QtyCollected>0)).ToList()) bomItem.SelectedInventory = bomItem.InventoryStates.FirstOrDefault(x=>x.QtyCollected>0);

                // Fill view data with bom items connected with unchecked documents
                if (itemsId.Count() != 0)
                {
                    BomItems = new ObservableCollection<BomItem>(OrderRepository.SelectedOrder.BomItems.Where(bomItem => itemsId.Contains(bomItem.Id)));
                    // Items without collected quantity stay in BomItems but are left out of the
                    // list shown.
                    ViewList.Source = BomItems.Where(c => c.InventoryStates.Any(z => z.QtyCollected > 0)).ToList();
                    CurrentPage = 1;
                    ItemPerPage = ViewManger.ItemsPerPage;
                    TotalPages = CalculateTotalPages(BomItems.Count(c => c.InventoryStates.Any(z => z.QtyCollected > 0)));
                }
                // Otherwise provide empty collection
                else
                {
                    // TotalPages is not recomputed in this branch, so it keeps its earlier value.
                    ViewList.Source = new ObservableCollection<BomItem>();
                    CurrentPage = 1;
                    ItemPerPage = ViewManger.ItemsPerPage;
                }

                SelectedItem = null;
                ViewList.Filter += View_Filter;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Confirms with the user, then creates the correction document from BomItems and
        /// _documentsToCorrection on a worker thread and reloads the view.
        /// </summary>
        private async Task MakeInventoryDoc()
        {
            // Reset first, so a declined or failed run leaves LastDocumentInfo empty.
            LastDocumentInfo = new List<object>();
            if (BomItems != null)
            {
                // Only a No answer cancels; any other result proceeds.
                if (_dialogSerivce.ShowDialog(new Lorvomex.MF.Reports.Models.DialogBox.DialogParams()
                { DialogButtons = Models.DialogBox.DialogButtons.YesNo, Text = LanguageManager.CommonManager.WantToCreateDocument }) == DialogResult.No)
                    return;
                ProgressBarText = LanguageManager.CommonManager.TheDocumentIsBeingIssued ?? "";
                ProgressBarVisibility = System.Windows.Visibility.Visible;
                var shellViewModel = CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetRequiredService<IShellViewModel>();
                // Navigation and logout are disabled while the document is created, so the user
                // cannot leave the view mid-operation.
                shellViewModel.NaviagtionButtonsEnabled = false;
                shellViewModel.IsLogoutEnabled = false;
                // Task.Run keeps the UI thread free; the tuple carries the feedback message and
                // the created document info.
                Tuple<FeedbackMessage, List<object>> result =

                    await Task.Run(() => BomService.MakeInventoryDocument(new MakeInventoryDocumentParam(this.BomItems
                            ,StockDocKind.InventoryCorrect
                            ,_documentsToCorrection)));

                ProgressBarVisibility = System.Windows.Visibility.Collapsed;
                // Only a success stores the info and calls the hook, but the message is shown
                // either way.
                if (result.Item1.IsSuccess)
                {
                    LastDocumentInfo = result.Item2;
                    AfterCreateDocument?.Invoke(LastDocumentInfo);
                }
                _dialogSerivce.ShowMessage(result.Item1.MessageToUser);
                shellViewModel.NaviagtionButtonsEnabled = true;
                shellViewModel.IsLogoutEnabled = true;
                // Clears and reloads the view so corrected lines drop out of the list.
                Unloaded();
                Loaded();
            }

           
        }
        /// <summary>
        /// Switches ViewList between the bom item list and the selected item's inventory states,
        /// after checking the IssueInventoryChange permission.
        /// </summary>
        private void InventoryStateButtonPressed()
        {
            if (!_userRepository.IsPermitted<bool>(permission => permission.IssueInventoryChange))
            {
                _dialogSerivce.ShowMessage(LanguageManager.CommonManager.NoPermission??"");
                return;
            }
            // The inventory-state list is shown, so the view goes back to the bom item list at the
            // page saved when it was left.
            if (ViewState == InventoryIssueViewState.First)
            {
                ViewList.Source = BomItems.Where(c => c.InventoryStates.Any(z => z.QtyCollected > 0)).ToList();
                // For example, leaving the bom item list on page 3 stores 3, and this line returns
                // the view to page 3.
                CurrentPage = _lastActviePage;



                ItemPerPage = ViewManger.ItemsPerPage;
                TotalPages = CalculateTotalPages(BomItems.Count(c => c.InventoryStates.Any(z => z.QtyCollected > 0)));
                ViewState = InventoryIssueViewState.New;

                // Clearing IsSelected on the states keeps no state highlighted the next time the
                // list opens.
                if (SelectedItem != null)
                {
                    foreach (var inventoryState in SelectedItem.InventoryStates.Where(x => x.IsSelected))
                        inventoryState.IsSelected = false;
                }
            }
            else if (ViewState != InventoryIssueViewState.First)
            {
                // With no selected item, nothing changes and only the refresh and command checks
                // below run.
                if (SelectedItem != null)
                {
                    TotalPages = CalculateTotalPages(SelectedItem.InventoryStates.Count(x => x.QtyCollected > 0));
                    ViewList.Source = SelectedItem.InventoryStates.Where(x => x.QtyCollected > 0).ToList();
                    // The current page is saved before it is reset to 1, so the way back can
                    // restore it.
                    _lastActviePage = CurrentPage;
                    ViewList.Filter += View_Filter;
                    CurrentPage = 1;
                    ItemPerPage = ViewManger.ItemsPerPage;
                    ViewState = InventoryIssueViewState.First;
                    foreach (var inventoryState in SelectedItem.InventoryStates.Where(x => x.IsSelected))
                        inventoryState.IsSelected = false;
                }
                
            }

            // The filter ran when the source was swapped, before the page was set, so it runs again.
            ViewList.View?.Refresh();
            NextPageCommand.CanExecute(null);
            PreviousPageCommand.CanExecute(null);
        }

        /// <summary>
        /// Sets the chosen inventory state on the selected item, loads its deliveries and switches
        /// the view back.
        /// </summary>
        private void SelectInventory(object arg)
        {
            if (SelectedItem != null)
            {
                InventoryState inventoryState = arg as InventoryState;
                if (inventoryState != null)
                {
                    // Choosing a different inventory resets both quantities to 0, so amounts
                    // entered for the previous inventory are not carried over.
                    if (inventoryState.InventoryID != SelectedItem.SelectedInventory.InventoryID)
                    {
                        SelectedItem.QuantityToRelease = 0;
                        SelectedItem.QtyToCorrection = 0;
                    }
                    // SetInventory runs before GetDeliveries, which is given the new state's
                    // InventoryID.
                    BomRepository.SetInventory(SelectedItem, inventoryState);
                    BomRepository.GetDeliveries(SelectedItem, inventoryState.InventoryID);
                    // Called from the inventory-state list, this returns to the bom item list and
                    // runs the permission check again.
                    InventoryStateButtonPressed();
                }
            }
        }

        /// <summary>
        /// Sets each item's correction quantity to its selected inventory's collected quantity, for
        /// example 5 collected gives 5.0, and no selected inventory gives 0.
        /// </summary>
        private void FillQuantities()
        {
            if (BomItems != null)
                foreach (var bomItem in BomItems)
                    bomItem.QtyToCorrection = (double) (bomItem.SelectedInventory?.QtyCollected ?? 0);
        }

        /// <summary>
        /// Marks the given bom item as the only selected one and updates its count of states with
        /// collected quantity; a null parameter clears the selection.
        /// </summary>
        private void SelectBomItem(object param)
        {
            try
            {
                if (param is BomItem bomItem)
                {
                    // Selection is cleared across all of the order's bom items, not only the ones
                    // shown.
                    foreach (BomItem item in OrderRepository.SelectedOrder.BomItems.Where(x => x.IsSelected))
                    {
                        item.IsSelected = false;
                    }

                    SelectedItem = bomItem;
                    SelectedItem.IsSelected = true;
                    if (SelectedItem.InventoryStates != null)
                        SelectedItem.InventoryStatesGreaterThenZero =
                            SelectedItem.InventoryStates.Where(x => x.QtyCollected > 0).Count();
                    // If the numeric keyboard is already open, it is moved to the newly selected
                    // item.
                    if (_numericKeyboardServices.IsNumericKeyboardOpen)
                    {
                        {
                            _numericKeyboardServices.Show(bomItem);
                        }
                    }
                }

                // Parameters that are neither a BomItem nor null change nothing.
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
        /// Steps the correction quantity down by one; no bound is applied here.
        /// </summary>
        private void MinusQty(object arg)
        {
            if (arg is BomItem bomItem) bomItem.QtyToCorrection--;
        }

        private void AddQty(object arg)
        {
            if (arg is BomItem bomItem) bomItem.QtyToCorrection++;
        }

        #endregion MemberMethods

        #region Public Property

        /// <summary>
        /// Each setter in this region raises PropertyChanged on every assignment, even when the
        /// value is the same.
        /// </summary>
        public InventoryIssueViewState ViewState
        {
            get => _viewState;
            set
            {
                _viewState = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Unloaded assigns null here for a moment, so readers between the two assignments can see
        /// null.
        /// </summary>
        public ObservableCollection<BomItem> BomItems
        {
            get => _bomItems;
            set
            {
                _bomItems = value;
                OnPropertyChanged();
            }
        }

        public IViewManager ViewManger
        {
            get => _viewManger;
            set
            {
                _viewManger = value;
                OnPropertyChanged();
            }
        }

        public BomItem SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                OnPropertyChanged();
            }
        }

        public System.Windows.Visibility ProgressBarVisibility
        {
            get => _progressBarVisibility;
            set
            {
                _progressBarVisibility = value;
                OnPropertyChanged();
            }
        }

        public string ProgressBarText
        {
            get => _progressBarText;
            set
            {
                _progressBarText = value;
                OnPropertyChanged();
            }
        }

        public PresentationBomItem ModePresentation
        {
            get => _modePresentation;
            set
            {
                _modePresentation = value;
                OnPropertyChanged();
            }
        }

        public System.Windows.Visibility VisbilityKeyboardButton
        {
            get => _visbilityKeyboardButton;
            set
            {
                _visbilityKeyboardButton = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Filled only after a successful document and passed to AfterCreateDocument.
        /// </summary>
        public List<object> LastDocumentInfo { get; set; }

        #endregion Public Property
    }
}
