/*
 * View model for a screen that gathers BOM materials for one serial or production number into an
 * issue basket and then creates an issue document from it. Items, the sites that stock the
 * selected item, and the deliveries at the selected site are shown in three filtered
 * CollectionViewSource lists. Selecting an item cascades from SetSelectBomItem or
 * SetSelectBomItemWithSelectedSite to SetSelectBomSite and then SetSelectBomDelivery; each step
 * reloads the next list from a service and subtracts what the basket already holds. AddUnitQTY and
 * MinusUnitQTY move quantities between the delivery and site counters and ItemsToDocument, and the
 * fill, set, numeric-keyboard and scanner actions are built on them or on a scanner dialog
 * followed by RefreshQty. View must be assigned before Loaded runs, because sizing, focus and the
 * hidden numeric text box are read from it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Sage.PL.Reports.DialogBox.Services;
using Sage.PL.Reports.Keyboard.Interfaces;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Interface.IDialogBox;
using Lorvomex.MF.Reports.Interface.ILocator;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Interface.IViewModel;
using Lorvomex.MF.Reports.Models.DialogBox;
using Lorvomex.MF.Reports.Models.Document;
using Lorvomex.MF.Reports.Models.Order;
using Lorvomex.MF.Reports.Models.Site;
using Lorvomex.MF.Reports.Common;
using Lorvomex.MF.Reports.Views.Views.InventoryDCOD;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Lorvomex.MF.Reports.Styles;

namespace Lorvomex.MF.Reports.Views.ViewModels.InventoryDCOD
{
    /// <summary>
    /// Inherits ObservableObject, and every bindable setter here raises PropertyChanged by hand
    /// after storing the value, even when the value has not changed.
    /// </summary>
    public class IssueInventoryViewModel : ObservableObject
    {
        private readonly IKeyboardServices _keyboardServices;
        private readonly INumericKeyboardServices _numericKeyboardServices;
        private readonly IDialogService _dialogService;
        private readonly IOrderBomServices _orderBomServices;
        private readonly IInventoryService _inventoryService;
        private readonly IUserPermissionService _userPermissionService;
        private readonly IDocumentService _documentService;
        private readonly IUserRepository _userRepository;
        private readonly INavigationService _navigationService;
        /// <summary>
        /// Assigned at the end of the constructor and read only in MakeInventoryDoc, to decide
        /// whether the created document goes to a buffer.
        /// </summary>
        private readonly ISettingsService? _settingsService;

        /// <summary>
        /// Assigned from outside. Loaded, the sizing code, the search and scanner handlers and the
        /// select commands all read controls or sizes from it.
        /// </summary>
        public IssueInventoryView View;
        /// <summary>
        /// The serial or production number being worked on. IdNumber loads the BOM items, IdOrder
        /// is used for scanner lookups, and Number appears in the shell title and the preview
        /// header.
        /// </summary>
        private NumberSerial _numberSerial;
        private double _widthItemInList;
        private double _heightItemInList;
        private double _widthItemInRightList;
        private double _heightItemInRightList;
        private bool _isConfigOpen;
        /// <summary>
        /// Backing value for AreaSearch. 0 selects items, 1 sites and 2 deliveries, as the filters
        /// and the scanner handler read it.
        /// </summary>
        private int _areaSearch;
        private bool _isInventoryAreaActive;
        private bool _isDeliveryAreaActive;
        private bool _progressBarVisibility;
        private string _progressBarText;
        private string _changeTextSearch;
        private bool _scannerMode;
        /// <summary>
        /// Sum of Qty over the loaded delivery list. It is refreshed by AddUnitQTY, MinusUnitQTY
        /// and the delivery filter.
        /// </summary>
        private decimal _sumQTYDelivery;
        /// <summary>
        /// Sum of SiteStateTrading over the loaded site list. It is refreshed by AddUnitQTY,
        /// MinusUnitQTY and the site filter.
        /// </summary>
        private decimal _sumQTYSite;
        /// <summary>
        /// Number of basket lines whose Qty is not zero, not the number of distinct items.
        /// </summary>
        private int _itemsToDocumentCount;
        private BomItemDCOD _selectedBomItem;
        private BomSite _selectedBomSite;
        private BomDelivery _selectedBomDelivery;

        public ILanguageManager LanguageManager { get; }

        /// <summary>
        /// Only stores the services and creates the commands. No data is loaded here, because
        /// loading needs View and NumberSerial, which are assigned after construction.
        /// </summary>
        public IssueInventoryViewModel(IKeyboardServices keyboardServices, ILanguageManager languageManager,
            IDialogService dialogService, IOrderBomServices orderBomServices, IInventoryService inventoryService,
            IUserPermissionService userPermissionService, IUserRepository userRepository, INumericKeyboardServices numericKeyboardServices, IDocumentService documentService,
            INavigationService navigationService, ISettingsService settingsService)
        {
            _keyboardServices = keyboardServices;
            _dialogService = dialogService;
            _orderBomServices = orderBomServices;
            _inventoryService = inventoryService;
            _userPermissionService = userPermissionService;
            _userRepository = userRepository;
            _numericKeyboardServices = numericKeyboardServices;
            _documentService = documentService;
            _navigationService = navigationService;

            LanguageManager = languageManager;

            LoadedCommand = new RelayCommand(Loaded);
            UnloadedCommand = new RelayCommand(Unloaded);
            ChangeColumnCountCommand = new RelayCommand<object>(ChangeColumnCount);
            ChangeAreaViewCommand = new RelayCommand<object>(ChangeAreaView);
            OpenConfigCommand = new RelayCommand(OpenConfig);
            ShowKeyboardCommand = new RelayCommand(ShowKeyboard);
            SelectBomItemCommand = new RelayCommand<object>(SelectBomItem);
            SelectBomSiteCommand = new RelayCommand<object>(SelectBomSite);
            SelectBomDeliveryCommand = new RelayCommand<object>(SelectBomDelivery);
            AddUnitQTYCommand = new RelayCommand<object>(AddUnitQTY);
            MinusUnitQTYCommand = new RelayCommand<object>(MinusUnitQTY);
            FillBomCommand = new RelayCommand(FillBom);
            AddSetCommand = new RelayCommand(AddSet);
            MakeInventoryDocCommand = new RelayCommand(MakeInventoryDoc);
            ShowInventoryDocCommand = new RelayCommand(ShowInventoryDoc);
            ClearSerachFiledCommand = new RelayCommand(ClearSerachFiled);
            DialogForSetClosedCommand = new RelayCommand<object>(DialogForSetClosed);
            TextChangedFromNumericKeyboardCommand = new RelayCommand<object>(TextChangedFromNumericKeyboard);
            ScannerTextChangedCommand = new RelayCommand<object>(ScannerTextChanged);
            // Both hooks start empty. MakeInventoryDoc invokes them with ?., so a document is
            // still created when nobody has assigned them.
            BeforeCreateDocumentDelegate = null;
            AfterCreateDocumentDelegate = null;
            _settingsService = settingsService;
        }

        

        public ICommand LoadedCommand { get; set; }
        public ICommand UnloadedCommand { get; set; }
        public ICommand ChangeColumnCountCommand { get; set; }
        public ICommand ChangeAreaViewCommand { get; set; }
        public ICommand OpenConfigCommand { get; set; }
        public ICommand ShowKeyboardCommand { get; set; }
        public ICommand SelectBomItemCommand { get; set; }
        public ICommand SelectBomSiteCommand { get; set; }
        public ICommand SelectBomDeliveryCommand { get; set; }
        public ICommand AddUnitQTYCommand { get; set; }
        public ICommand MinusUnitQTYCommand { get; set; }
        public ICommand FillBomCommand { get; set; }
        public ICommand AddSetCommand { get; set; }
        public ICommand MakeInventoryDocCommand { get; set; }
        public ICommand ShowInventoryDocCommand { get; set; }
        public ICommand ClearSerachFiledCommand { get; set; }
        public ICommand DialogForSetClosedCommand { get; set; }
        public ICommand TextChangedFromNumericKeyboardCommand { get; set; }
        public ICommand ScannerTextChangedCommand { get; set; }
        /// <summary>
        /// Receives the basket and a ref description just before the document service is called.
        /// Whatever string it leaves in the ref argument becomes the document description.
        /// </summary>
        public IssueInventoryDCODBeforeCreateDocumentDelegate? BeforeCreateDocumentDelegate { get; set; }
        /// <summary>
        /// Called only when creation reports success, with the second item of the returned status
        /// tuple.
        /// </summary>
        public IssueInventoryDCODAfterCreateDocumentDelegate? AfterCreateDocumentDelegate { get; set; }
        /// <summary>
        /// Resolved from the Ioc container in SetConfigurationView. Unloaded clears its navigation
        /// title.
        /// </summary>
        public IShellViewModel? Shell { get; set; }
        public NumberSerial NumberSerial
        {
            get => _numberSerial;
            set
            {
                _numberSerial = value;
                OnPropertyChanged(nameof(NumberSerial));
            }
        }
        /// <summary>
        /// Private backing properties for the three lists. The public properties raise
        /// PropertyChanged only when a whole CollectionViewSource is replaced, not when its Source
        /// changes.
        /// </summary>
        private CollectionViewSource? _bomItemCollection { get; set; }
        /// <summary>
        /// Its Source is replaced by GetDataFromApi with an
        /// ObservableCollection&lt;BomItemDCOD&gt;. Everywhere else the code reads Source back
        /// through an IEnumerable&lt;BomItemDCOD&gt; type test.
        /// </summary>
        public CollectionViewSource? BomItemCollection
        {
            get => _bomItemCollection;
            set
            {
                _bomItemCollection = value;
                OnPropertyChanged(nameof(BomItemCollection));
            }
        }
        /// <summary>
        /// Its Source is replaced each time an item is selected, with the sites for that item
        /// already reduced by the basket.
        /// </summary>
        private CollectionViewSource? _bomSiteCollection { get; set; }
        public CollectionViewSource? BomSiteCollection
        {
            get => _bomSiteCollection;
            set
            {
                _bomSiteCollection = value;
                OnPropertyChanged(nameof(BomSiteCollection));
            }
        }
        /// <summary>
        /// Its Source is replaced each time a site is selected, with the deliveries for that site
        /// and the selected item already reduced by the basket.
        /// </summary>
        private CollectionViewSource? _bomDeliveryCollection { get; set; }
        public CollectionViewSource? BomDeliveryCollection
        {
            get => _bomDeliveryCollection;
            set
            {
                _bomDeliveryCollection = value;
                OnPropertyChanged(nameof(BomDeliveryCollection));
            }
        }
        /// <summary>
        /// The basket. AddUnitQTY creates one line per item, delivery and site combination.
        /// MinusUnitQTY replaces the list with a new one that leaves out zero-quantity lines, and
        /// SetConfigurationView starts a fresh empty list on every load.
        /// </summary>
        public List<InfoToDocument>? ItemsToDocument { get; set; }
        /// <summary>
        /// Tile sizes for the left grid, computed by CalcWidth and CalcHeight. ChangeColumnCount
        /// changes the width only.
        /// </summary>
        public double WidthItemInList
        {
            get => _widthItemInList;
            set
            {
                _widthItemInList = value;
                OnPropertyChanged(nameof(WidthItemInList));
            }
        }
        public double HeightItemInList
        {
            get => _heightItemInList;
            set
            {
                _heightItemInList = value;
                OnPropertyChanged(nameof(HeightItemInList));
            }
        }
        /// <summary>
        /// Tile sizes for the right grid, which uses one column and four rows after 60 is taken off
        /// its height.
        /// </summary>
        public double WidthItemInRightList
        {
            get => _widthItemInRightList;
            set
            {
                _widthItemInRightList = value;
                OnPropertyChanged(nameof(WidthItemInRightList));
            }
        }
        public double HeightItemInRightList
        {
            get => _heightItemInRightList;
            set
            {
                _heightItemInRightList = value;
                OnPropertyChanged(nameof(HeightItemInRightList));
            }
        }
        public bool IsConfigOpen
        {
            get => _isConfigOpen; set
            {
                _isConfigOpen = value;
                OnPropertyChanged(nameof(IsConfigOpen));
            }
        }
        //0 - ITEMS
        //1 - SITE
        //2 - DELEVIRIES
        public int AreaSearch
        {
            // Setting the area moves focus to the search box. Outside scanner mode it opens the
            // text keyboard; in scanner mode it closes both keyboards. The new value is not
            // applied to the lists until their views are refreshed, which happens when
            // ChangeTextSearch is set.
            get => _areaSearch; set
            {
                _areaSearch = value;

                // Focus and keyboards are skipped while the view or its search box is not
                // available. The value is still stored and announced.
                if (View != null && View.TB_TextSearch != null)
                {
                    View.TB_TextSearch.Focus();

                    if(!ScannerMode) _keyboardServices.ShowKeyboard();

                    if (ScannerMode && _keyboardServices.IsKeyboardOpen) _keyboardServices.CloseKeyboard();
                    if (ScannerMode && _numericKeyboardServices.IsNumericKeyboardOpen) _numericKeyboardServices.Close();
                }

                OnPropertyChanged(nameof(AreaSearch));
            }
        }
        public bool IsInventoryAreaActive
        {
            get => _isInventoryAreaActive; set
            {
                _isInventoryAreaActive = value;
                OnPropertyChanged(nameof(IsInventoryAreaActive));
            }
        }
        public bool IsDeliveryAreaActive
        {
            get => _isDeliveryAreaActive; set
            {
                _isDeliveryAreaActive = value;
                OnPropertyChanged(nameof(IsDeliveryAreaActive));
            }
        }
        public bool ProgressBarVisibility
        {
            get => _progressBarVisibility; set
            {
                _progressBarVisibility = value;
                OnPropertyChanged(nameof(ProgressBarVisibility));
            }
        }
        public string ProgressBarText
        {
            get => _progressBarText; set
            {
                _progressBarText = value;
                OnPropertyChanged(nameof(ProgressBarText));
            }
        }
        public string ChangeTextSearch
        {
            // Each change refreshes all three views, so all three filters run again. Each filter
            // applies the text only to the list that matches AreaSearch, and the site and delivery
            // filters also recompute their sums as they run.
            get => _changeTextSearch; set
            {
                _changeTextSearch = value;
                BomItemCollection?.View?.Refresh();
                BomSiteCollection?.View?.Refresh();
                BomDeliveryCollection?.View?.Refresh();

                OnPropertyChanged(nameof(ChangeTextSearch));
            }
        }
        public bool ScannerMode
        {
            // Switching mode focuses the search box and clears the search text, which refreshes
            // every list. Leaving scanner mode opens the text keyboard, and entering it closes
            // both the text and the numeric keyboard.
            get => _scannerMode; set
            {
                _scannerMode = value;

                View.TB_TextSearch.Focus();
                ChangeTextSearch = string.Empty;

                if(!_scannerMode) _keyboardServices.ShowKeyboard();
                if (_scannerMode && _keyboardServices.IsKeyboardOpen) _keyboardServices.CloseKeyboard();
                if (_scannerMode && _numericKeyboardServices.IsNumericKeyboardOpen) _numericKeyboardServices.Close();
                OnPropertyChanged(nameof(ScannerMode));
            }
        }
        public decimal SumQTYDelivery
        {
            get => _sumQTYDelivery; set
            {
                _sumQTYDelivery = value;
                OnPropertyChanged(nameof(SumQTYDelivery));
            }
        }
        public decimal SumQTYSite
        {
            get => _sumQTYSite; set
            {
                _sumQTYSite = value;
                OnPropertyChanged(nameof(SumQTYSite));
            }
        }
        /// <summary>
        /// Recomputed from ItemsToDocument by every path that changes the basket and by the site
        /// and delivery filters.
        /// </summary>
        public int ItemsToDocumentCount
        {
            get => _itemsToDocumentCount; set
            {
                _itemsToDocumentCount = value;
                OnPropertyChanged(nameof(ItemsToDocumentCount));
            }
        }
        /// <summary>
        /// Set together with the IsSelected flag on the matching list element by the select
        /// methods, so the binding and the flag name the same object.
        /// </summary>
        public BomItemDCOD? SelectedBomItem
        {
            get => _selectedBomItem;
            set
            {
                _selectedBomItem = value;
                OnPropertyChanged(nameof(SelectedBomItem));
            }
        }
        public BomSite? SelectedBomSite
        {
            get => _selectedBomSite;
            set
            {
                _selectedBomSite = value;
                OnPropertyChanged(nameof(SelectedBomSite));
            }
        }
        /// <summary>
        /// Cleared to null when SetSelectBomDelivery is called with null. AddUnitQTY can do this
        /// when no delivery has stock left.
        /// </summary>
        public BomDelivery? SelectedBomDelivery
        {
            get => _selectedBomDelivery;
            set
            {
                _selectedBomDelivery = value;
                OnPropertyChanged(nameof(SelectedBomDelivery));
            }
        }
        /// <summary>
        /// Runs on every load and again after a document is created. It points the shared back
        /// navigation at the choice view and then rebuilds the screen from scratch.
        /// </summary>
        private void Loaded()
        {
            // ReturnCommand belongs to the shared navigation service, so this replaces whatever
            // return action the previous screen set.
            _navigationService.ReturnCommand = new RelayCommand(() =>
            {
                _navigationService.SetViewCommand.Execute("IssueChoiceSnView");
            });

            SetConfigurationView();
        }

        /// <summary>
        /// Closes whichever keyboards are open and blanks the shell title. MakeInventoryDoc calls
        /// it just before Loaded to reset the screen.
        /// </summary>
        private void Unloaded()
        {
            if (_keyboardServices.IsKeyboardOpen)
            {
                _keyboardServices.CloseKeyboard();
            }

            if (_numericKeyboardServices.IsNumericKeyboardOpen)
            {
                _numericKeyboardServices.Close();
            }

            if (Shell != null)
            {
                Shell.NavigationService.Title = string.Empty;
            }
        }

        /// <summary>
        /// The argument is the column count as text, for example "2". Text that does not parse is
        /// ignored. With a grid 1000 wide and "2", the width becomes (1000 - 100 - 10) / 2 = 445.
        /// </summary>
        private void ChangeColumnCount(object arg)
        {
            if (arg is string columnCountText && int.TryParse(columnCountText, out var result))
            {
                WidthItemInList = CalcWidth(View.GridItem.ActualWidth, result);
            }
        }

        /// <summary>
        /// Only "Inventory" and "Delivery" are recognised, and they switch the two flags in
        /// opposite directions. Any other string leaves both flags as they were.
        /// </summary>
        private void ChangeAreaView(object arg)
        {
            if (arg is string areaName)
            {
                if (areaName == "Inventory")
                {
                    IsInventoryAreaActive = true;
                    IsDeliveryAreaActive = false;
                }

                if (areaName == "Delivery")
                {
                    IsInventoryAreaActive = false;
                    IsDeliveryAreaActive = true;
                }
            }
        }

        private void OpenConfig()
        {
            IsConfigOpen = !IsConfigOpen;
        }

        /// <summary>
        /// In scanner mode this only closes the text keyboard. The numeric keyboard is left as it
        /// is.
        /// </summary>
        private void ShowKeyboard()
        {
            if (!ScannerMode) _keyboardServices.ShowKeyboard();

            if (ScannerMode && _keyboardServices.IsKeyboardOpen) _keyboardServices.CloseKeyboard();
        }

        /// <summary>
        /// Clears the hidden numeric box, swaps the text keyboard for the numeric keyboard bound to
        /// TB_Hidden, and selects the tapped item, preferring its SelectedSiteId. In scanner mode
        /// it then closes both keyboards and opens the scanner dialog for the item.
        /// </summary>
        private void SelectBomItem(object arg)
        {
            // TextChangedFromNumericKeyboard ignores empty text, so clearing the box here does not
            // move any quantity. The next digits typed are read as a fresh target total.
            View.TB_Hidden.Text = "";

            if (_keyboardServices.IsKeyboardOpen)
            {
                _keyboardServices.CloseKeyboard();
            }

            if (!_numericKeyboardServices.IsNumericKeyboardOpen)
            {
                _numericKeyboardServices.Show(View.TB_Hidden);
            }

            // Reloads the site and delivery lists for this item, which also updates
            // SelectedBomSite and SelectedBomDelivery.
            SetSelectBomItemWithSelectedSite(arg);

            if (ScannerMode)
            {
                if (_keyboardServices.IsKeyboardOpen)
                {
                    _keyboardServices.CloseKeyboard();
                }

                if (_numericKeyboardServices.IsNumericKeyboardOpen)
                {
                    _numericKeyboardServices.Close();
                }

                if (SelectedBomItem == null)
                {
                    return;
                }

                // The dialog is sized 200 narrower and 100 shorter than the current view.
                var scannerWindow = new ScannerBomView
                {
                    Width = View.ActualWidth - 200,
                    Height = View.ActualHeight - 100
                };

                var scannerBomViewModel = Ioc.Default.GetRequiredService<ScannerBomViewModel>();
                // Step 1 starts from the item's BOM line and its source site, with no delivery
                // chosen.
                scannerBomViewModel.InfoToDocument = new InfoToDocument
                {
                    IdOrderBom = SelectedBomItem.BomItemId,
                    IdOrder = NumberSerial.IdOrder,
                    IdSite = SelectedBomItem.SourceSiteId,
                    IdItem = SelectedBomItem.ItemId
                };
                scannerBomViewModel.ShoppingCart = ItemsToDocument;
                scannerBomViewModel.NumberSerial = NumberSerial;
                scannerBomViewModel.Step = 1;

                // Quantities are recomputed from the basket only when the dialog returns true.
                var result = scannerWindow.ShowDialog();

                if (result.HasValue && result.Value)
                {
                    RefreshQty();
                }
            }
        }

        /// <summary>
        /// Same keyboard handling as item selection, then selects the site, which reloads the
        /// deliveries and selects the first one.
        /// </summary>
        private void SelectBomSite(object arg)
        {
            View.TB_Hidden.Text = "";

            if (_keyboardServices.IsKeyboardOpen)
            {
                _keyboardServices.CloseKeyboard();
            }

            if (!_numericKeyboardServices.IsNumericKeyboardOpen)
            {
                _numericKeyboardServices.Show(View.TB_Hidden);
            }

            SetSelectBomSite(arg);
        }

        /// <summary>
        /// Selecting a delivery also re-selects the site named by the delivery's IdSite.
        /// </summary>
        private void SelectBomDelivery(object arg)
        {
            View.TB_Hidden.Text = "";

            if (_keyboardServices.IsKeyboardOpen)
            {
                _keyboardServices.CloseKeyboard();
            }

            if (!_numericKeyboardServices.IsNumericKeyboardOpen)
            {
                _numericKeyboardServices.Show(View.TB_Hidden);
            }

            SetSelectBomDelivery(arg);
        }

        /// <summary>
        /// Adds a quantity to the basket for the selected BOM item, drawing on the selected
        /// delivery. ',' is turned into '.' before parsing, so either mark reads as the decimal
        /// point whatever the culture. If the request is larger than the delivery holds, the
        /// delivery is drained and the rest is passed to a recursive call. For example, asking for
        /// 10 against a delivery of 4 takes 4 and then recurses with 6.
        /// </summary>
        private void AddUnitQTY(object arg)
        {
            // The quantity must be positive and the item list must be loaded. When either check
            // fails, only the totals at the end are recomputed.
            if (arg is string qtyText && decimal.TryParse(qtyText.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out var result) && BomItemCollection.Source is IEnumerable<BomItemDCOD> bomCollection && result > 0)
            {
                // The target item is found by its IsSelected flag. The select methods set this
                // flag and SelectedBomItem together.
                var bomFromView = bomCollection.FirstOrDefault(x => x.IsSelected);

                var missingQty = result;

                // When the selected delivery is used up, the first delivery in the list that still
                // has stock is selected; this is how a recursive call moves on to the next
                // delivery. If none has stock, null is passed and SelectedBomDelivery is cleared,
                // so nothing is added.
                if (SelectedBomDelivery != null && SelectedBomDelivery.Qty == 0 && BomDeliveryCollection.Source is IEnumerable<BomDelivery> bomDeliveries)
                {
                    SetSelectBomDelivery(bomDeliveries.FirstOrDefault(x => x.Qty > 0));
                }

                // Stock is taken only when the delivery belongs to the selected site, the delivery
                // is not empty and the site's trading state is not zero. Otherwise the request is
                // dropped.
                if (bomFromView != null && SelectedBomSite != null && SelectedBomDelivery != null && SelectedBomDelivery.IdSite == SelectedBomSite.Id && SelectedBomDelivery.Qty != 0 && SelectedBomSite.SiteStateTrading != 0)
                {
                    // Example: asking for 10 from a delivery that holds 4 sets result to 4 and
                    // missingQty to 6.
                    if(result > SelectedBomDelivery.Qty)
                    {
                        missingQty = result - SelectedBomDelivery.Qty;
                        result = SelectedBomDelivery.Qty;
                    }
                    else
                    {
                        // Example: asking for 3 from a delivery that holds 4 gives missingQty 3 -
                        // 4 = -1, so the call does not recurse.
                        missingQty = missingQty - SelectedBomDelivery.Qty;
                    }

                    SelectedBomDelivery.Qty -= result;

                    // The amount actually taken, which is then removed from the site, added to the
                    // item's QtyToRelease and added to the basket. In the 10-from-4 example it is
                    // 4.
                    decimal value;

                    if (SelectedBomDelivery.Qty < 0)
                        value = Math.Abs(SelectedBomDelivery.Qty);
                    else
                        value = result;

                    SelectedBomSite.SiteStateTrading -= value;
                    bomFromView.QtyToRelease += value;

                    // Repeated picks of the same item from the same delivery and site add to one
                    // existing basket line instead of creating a second one.
                    var doc = ItemsToDocument.FirstOrDefault(x => x.IdItem == bomFromView.ItemId && x.IdDelivery == SelectedBomDelivery.IdDelivery && x.IdSite == SelectedBomDelivery.IdSite);

                    if (doc != null)
                        doc.Qty += value;
                    else
                        ItemsToDocument.Add(new InfoToDocument { IdOrderBom = bomFromView.BomItemId, IdOrder = bomFromView.OrderId, IdItem = bomFromView.ItemId, IdDelivery = SelectedBomDelivery.IdDelivery, IdSite = SelectedBomDelivery.IdSite, Qty = value });

                    // The remainder is capped at the total still held by the listed deliveries of
                    // this site. For example, with 6 missing and 5 left elsewhere, the call
                    // recurses with 5. When nothing is left the cap is 0, and the recursive call
                    // rejects 0 and stops.
                    if (missingQty > 0 && BomDeliveryCollection.Source is IEnumerable<BomDelivery> deliveries)
                    {
                        if(missingQty > deliveries.Sum(x => x.Qty))
                            missingQty = deliveries.Sum(x => x.Qty);

                        // The remainder goes back through the string path: decimal.ToString uses
                        // the current culture, and the parse above accepts either decimal mark.
                        AddUnitQTY(missingQty.ToString());
                    }
                }
            }

            // Totals are recomputed on every call, including calls whose input was rejected. An
            // empty list leaves the previous sum in place.
            if (BomDeliveryCollection.Source is IEnumerable<BomDelivery> deliveryCollection)
            {
                if(deliveryCollection != null && deliveryCollection.Count() > 0)
                {
                    SumQTYDelivery = deliveryCollection.Sum(x => x.Qty);
                }
            }

            if (BomSiteCollection.Source is IEnumerable<BomSite> siteBom)
            {
                if (siteBom != null && siteBom.Count() > 0)
                {
                    SumQTYSite = siteBom.Sum(x => x.SiteStateTrading);
                }
            }

            if(ItemsToDocument != null)
            {
                ItemsToDocumentCount = ItemsToDocument.Where(x => x.Qty != 0).Count();
            }
        }

        /// <summary>
        /// Removes a quantity from the basket for the selected item and returns it to the site and
        /// delivery counters. Unlike the add path, the argument is parsed as given, in the current
        /// culture.
        /// </summary>
        private void MinusUnitQTY(object arg)
        {
            if (arg is string qtyText && decimal.TryParse(qtyText, out var result) && BomItemCollection.Source is IEnumerable<BomItemDCOD> bomCollection && result > 0)
            {
                var bomFromView = bomCollection.FirstOrDefault(x => x.IsSelected);

                if (bomFromView != null && SelectedBomSite != null && SelectedBomDelivery != null && bomFromView.QtyToRelease != 0)
                {
                    // The removal is capped at the item's positive basket lines across all sites
                    // and deliveries. With lines of 3 and 2, a request for 8 becomes 5.
                    var maxQty = ItemsToDocument.Where(x => x.IdItem == bomFromView.ItemId && x.Qty > 0).Sum(x => x.Qty);

                    if (result > maxQty)
                        result = maxQty;

                    // Lines are reversed, so the ones added most recently are emptied first.
                    var listDelivery = ItemsToDocument.Where(x => x.IdItem == bomFromView.ItemId && x.Qty > 0).Reverse().ToList();

                    // Lines from the selected delivery are then moved to the front one by one.
                    // Example: reversed [C, B, A] with A and C on the selected delivery becomes
                    // [A, C, B], so that delivery is drained before any other.
                    var listFilterByDelivery = listDelivery.Where(x => x.IdDelivery == SelectedBomDelivery.IdDelivery).ToList();

                    foreach (var infoDocument in listFilterByDelivery ?? new List<InfoToDocument>())
                    {
                        listDelivery.Remove(infoDocument);
                        listDelivery.Insert(0, infoDocument);
                    }

                    if (listDelivery != null)
                    {
                        // Each line gives up as much as is still requested. For example, lines of
                        // 2 and 4 with 5 to remove become 0 and 1.
                        foreach (var infoDocument in listDelivery)
                        {
                            //Jeśli jest coś do zdjęcia 
                            if (result > 0)
                            {
                                decimal valueToSubtract;

                                if(infoDocument.Qty < result)
                                {
                                    valueToSubtract = infoDocument.Qty;
                                    result -= infoDocument.Qty;
                                }
                                else
                                {
                                    valueToSubtract = result;
                                    result = 0;
                                }

                                infoDocument.Qty -= valueToSubtract;
                                bomFromView.QtyToRelease -= valueToSubtract;

                                // The amount returns to a site and a delivery only if they appear
                                // in the currently loaded lists, which belong to the selected item
                                // and site. Otherwise only the basket line and QtyToRelease
                                // change.
                                var siteFromInfo = BomSiteCollection.Source is IEnumerable<BomSite> sites ? sites.FirstOrDefault(x => x.Id == infoDocument.IdSite) : null;

                                if (siteFromInfo != null)
                                    siteFromInfo.SiteStateTrading += valueToSubtract;

                                var deliveryFromInfo = BomDeliveryCollection.Source is IEnumerable<BomDelivery> delivery ? delivery.FirstOrDefault(x => x.IdDelivery == infoDocument.IdDelivery) : null;

                                if(deliveryFromInfo != null)
                                    deliveryFromInfo.Qty += valueToSubtract;

                                // Selects the delivery that received stock back. If that delivery
                                // is not loaded, null is passed and SelectedBomDelivery is
                                // cleared.
                                SetSelectBomDelivery(deliveryFromInfo);
                            }
                        }
                    }

                    // Lines emptied by this call are removed by building a new list, so
                    // ItemsToDocument now refers to a different List instance.
                    ItemsToDocument = ItemsToDocument.Where(x => x.Qty != 0).ToList();
                }
            }

            if (BomDeliveryCollection.Source is IEnumerable<BomDelivery> deliveryCollection)
            {
                if (deliveryCollection != null && deliveryCollection.Count() > 0)
                {
                    SumQTYDelivery = deliveryCollection.Sum(x => x.Qty);
                }
            }

            if (BomSiteCollection.Source is IEnumerable<BomSite> siteBom)
            {
                if (siteBom != null && siteBom.Count() > 0)
                {
                    SumQTYSite = siteBom.Sum(x => x.SiteStateTrading);
                }
            }

            if (ItemsToDocument != null)
            {
                ItemsToDocumentCount = ItemsToDocument.Where(x => x.Qty != 0).Count();
            }
        }

        /// <summary>
        /// Closes the keyboards, then rebuilds the basket so that each item is topped up to its
        /// plan. Example: planned 10 and collected 7 adds 3, spread over the deliveries of the
        /// item's chosen site. Items already collected in full get nothing.
        /// </summary>
        private void FillBom()
        {
            if (_keyboardServices.IsKeyboardOpen)
            {
                _keyboardServices.CloseKeyboard();
            }

            if (_numericKeyboardServices.IsNumericKeyboardOpen)
            {
                _numericKeyboardServices.Close();
            }

            if (BomItemCollection.Source is IEnumerable<BomItemDCOD> bomCollection && bomCollection != null && bomCollection.Count() > 0)
            {
                // The basket is emptied before any item is reselected, because the select methods
                // subtract basket quantities from the freshly loaded site and delivery counts.
                // Starting empty gives the raw stock.
                ItemsToDocument.Clear();

                foreach (var bom in bomCollection)
                {
                    bom.QtyToRelease = 0;
                    if (bom.QtyCollected < bom.QtyPlanned)
                    {
                        // Selection comes first because AddUnitQTY acts on whichever item carries
                        // IsSelected and on the site and delivery chosen by this call.
                        SetSelectBomItemWithSelectedSite(bom);

                        var qty = bom.QtyPlanned - bom.QtyCollected;

                        AddUnitQTY(qty.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Closes the keyboards and asks for a number of sets. The Yes button means add and No
        /// means subtract, input is limited to 7 characters, and closing the dialog runs
        /// DialogForSetClosedCommand.
        /// </summary>
        private void AddSet()
        {
            if (_keyboardServices.IsKeyboardOpen)
            {
                _keyboardServices.CloseKeyboard();
            }

            if (_numericKeyboardServices.IsNumericKeyboardOpen)
            {
                _numericKeyboardServices.Close();
            }

            _dialogService.ShowDialogForProperty(new DialogParams
            {
                DialogButtons = DialogButtons.YesNo,
                YesButtonText = LanguageManager.CommonManager.Add,
                NoButtonText = LanguageManager.CommonManager.Subtract,
                Text = string.Empty,
                TextLength = 7,
                WindowMargin = new Thickness { Right = 0, Bottom = 0 },
                LabelVisibility = Visibility.Visible,
                LabelText = LanguageManager.CommonManager.GiveNumberOfSet,
            },
            DialogForSetClosedCommand,
            _numericKeyboardServices.ShowNumericKeyboardCommand,
            _keyboardServices.SetFocusedControlCommand);
        }

        private void DialogForSetClosed(object arg)
        {
            // The set count accepts either decimal mark and must be positive, and the item list
            // must not be empty. Otherwise only the numeric keyboard is closed.
            if (arg is ReturnParameters resultForDialog && resultForDialog.TextValue is not null && decimal.TryParse(resultForDialog.TextValue.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out var qty)
                && qty > 0 && BomItemCollection.Source is IEnumerable<BomItemDCOD> bomCollection && bomCollection.Count() > 0)
            {
                // Adding resets the basket and every QtyToRelease, so the set count replaces the
                // previous picks; subtracting takes the sets off the picks already made.
                if (resultForDialog.DialogResult == DialogResult.Yes)
                    ItemsToDocument.Clear();

                foreach (var bom in bomCollection)
                {
                    if (resultForDialog.DialogResult == DialogResult.Yes)
                        bom.QtyToRelease = 0;
                    // Every item is processed, even one whose recipe quantity is zero. Selection
                    // sets the IsSelected item and its site and delivery for the add or subtract
                    // that follows.
                    SetSelectBomItemWithSelectedSite(bom);

                    var recipeQty = _orderBomServices.GetItemQtyFromRecipeBom(bom.ItemId, bom.OrderId);

                    // The per-item amount is the set count times the recipe quantity. For example,
                    // 3 sets with a recipe quantity of 2.5 gives 7.5.
                    var qtyFromSet = qty * recipeQty;

                    // Any dialog result other than Yes takes the sets off through MinusUnitQTY.
                    if (resultForDialog.DialogResult == DialogResult.Yes)
                        AddUnitQTY(qtyFromSet.ToString());
                    else
                        MinusUnitQTY(qtyFromSet.ToString());
                }
            }

            if (_numericKeyboardServices.IsNumericKeyboardOpen)
            {
                _numericKeyboardServices.Close();
            }
        }

        private void MakeInventoryDoc()
        {
            if (_keyboardServices.IsKeyboardOpen)
            {
                _keyboardServices.CloseKeyboard();
            }

            if (_numericKeyboardServices.IsNumericKeyboardOpen)
            {
                _numericKeyboardServices.Close();
            }

            // The empty-basket message appears only when the list has no lines at all. Otherwise,
            // with a number set, the basket is passed on as it is.
            if (ItemsToDocument != null && ItemsToDocument.Count == 0 && ItemsToDocument.Where(x => x.Qty > 0).Count() == 0)
            {
                _dialogService.ShowMessage("Pusty koszyk :(");
            }
            else if (NumberSerial != null)
            {
                string description = "";
                // The buffer flag comes from the settings service, using the manufacture
                // issue-to-buffer key.
                var isBuffer = _settingsService.CanDocBuffor(Common.Defs.SETTINGS_MANUFACTURE_ISSUETOBUFOR);

                // The hook gets the basket and may set the document's description through the
                // ref argument before the document is created.
                BeforeCreateDocumentDelegate?.Invoke(ItemsToDocument, ref description);

                // The first item of the returned tuple signals success. The second is handed to
                // the after-create hook.
                var status = _documentService.CreateIssueDocumentForSN(ItemsToDocument, NumberSerial.IdNumber, description, isBuffer);

                if(status.Item1)
                {
                    AfterCreateDocumentDelegate?.Invoke(status.Item2);

                    _dialogService.ShowMessage("Dokument został utworzony pomyślnie");

                    // Unloaded and then Loaded resets the screen. The basket is replaced with an
                    // empty list, the BOM is loaded again and the title is set again.
                    Unloaded();
                    Loaded();
                }
                else
                    _dialogService.ShowMessage("Błąd podczas wystawiania dokumentu");
            }
        }

        /// <summary>
        /// Closes the keyboards and opens a preview of the basket for the current number.
        /// </summary>
        private void ShowInventoryDoc()
        {
            if (_keyboardServices.IsKeyboardOpen)
            {
                _keyboardServices.CloseKeyboard();
            }

            if (_numericKeyboardServices.IsNumericKeyboardOpen)
            {
                _numericKeyboardServices.Close();
            }

            var previewWindow = new PreviewIssueInventoryDocumentView
            {
                Width = View.ActualWidth - 200,
                Height = View.ActualHeight - 100
            };

            var viewModel = Ioc.Default.GetRequiredService<PreviewIssueInventoryDocumentViewModel>();
            viewModel.ItemsToDocument = ItemsToDocument;
            viewModel.TextHeaderInfo = "Dla numeru: " + NumberSerial.Number + " lista surowców dla których dokonujesz pobrania";

            var result = previewWindow.ShowDialog();

            // Counters are rebuilt from the basket whatever the preview returns. A true result
            // then goes on to create the document.
            RefreshQty();

            if (result.HasValue && result.Value)
            {
                MakeInventoryDoc();
            }
        }

        /// <summary>
        /// Clears both the bound search text, which refreshes every list, and the text box itself,
        /// and puts focus back in the box. Keyboards follow ScannerMode as they do in the
        /// AreaSearch setter.
        /// </summary>
        private void ClearSerachFiled()
        {
            if (View != null && View.TB_TextSearch != null)
            {
                ChangeTextSearch = string.Empty;
                View.TB_TextSearch.Clear();

                View.TB_TextSearch.Focus();

                if (!ScannerMode) _keyboardServices.ShowKeyboard();

                if (ScannerMode && _keyboardServices.IsKeyboardOpen) _keyboardServices.CloseKeyboard();
                if (ScannerMode && _numericKeyboardServices.IsNumericKeyboardOpen) _numericKeyboardServices.Close();
            }
        }

        /// <summary>
        /// The number typed on the numeric keyboard is a target total, not an amount to add. Its
        /// difference from what the basket already holds is sent to AddUnitQTY or MinusUnitQTY.
        /// Zero is allowed and removes everything counted against the target.
        /// </summary>
        private void TextChangedFromNumericKeyboard(object arg)
        {
            if (arg is TextChangedEventArgs args && !string.IsNullOrEmpty(View.TB_Hidden.Text)
                && decimal.TryParse(View.TB_Hidden.Text.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out var result) && result >= 0
                && SelectedBomItem != null && SelectedBomDelivery != null && SelectedBomSite != null)
            {
                decimal valueDif = 0;

                if (IsDeliveryAreaActive)
                {
                    // In the delivery area the target is compared with the first basket line for
                    // the selected delivery id. Example: that line holds 4; typing 10 adds 6 and
                    // typing 1 removes 3.
                    var deliveryDoc = ItemsToDocument.FirstOrDefault(x => x.IdDelivery == SelectedBomDelivery.IdDelivery);

                    if (deliveryDoc == null)
                        valueDif = result;
                    else
                        valueDif = result - deliveryDoc.Qty;
                }

                // In the inventory area the target is compared with the sum of the selected item's
                // basket lines for the selected site.
                if (IsInventoryAreaActive)
                {
                    var siteDoc = ItemsToDocument.Where(x => x.IdSite == SelectedBomSite.Id && x.IdItem == SelectedBomItem.ItemId);

                    if (siteDoc != null && siteDoc.Count() == 0)
                        valueDif = result;
                    else
                        valueDif = result - siteDoc.Sum(x => x.Qty);
                }

                // A difference of zero changes nothing.
                if (valueDif > 0)
                    AddUnitQTY(valueDif.ToString());
                if (valueDif < 0)
                    MinusUnitQTY(Math.Abs(valueDif).ToString());
            }
        }

        /// <summary>
        /// Acts only on Return in scanner mode with search text present. The scanned code is copied
        /// before ClearSerachFiled wipes the text.
        /// </summary>
        private void ScannerTextChanged(object arg)
        {
            if (arg is KeyEventArgs args && ScannerMode && !string.IsNullOrEmpty(ChangeTextSearch) && ChangeTextSearch.Length > 0)
            {
                if (args.Key == Key.Return)
                {
                    string codeScanner = ChangeTextSearch;
                    ClearSerachFiled();

                    if (_keyboardServices.IsKeyboardOpen)
                    {
                        _keyboardServices.CloseKeyboard();
                    }

                    if (_numericKeyboardServices.IsNumericKeyboardOpen)
                    {
                        _numericKeyboardServices.Close();
                    }

                    // In the item area the code is looked up by code or name within the order, and
                    // -1 means no match. The match must also be a BOM line of this serial number
                    // before the dialog opens at step 1.
                    if (AreaSearch == 0)
                    {
                        int idOrderBom = _orderBomServices.FindBomByCodeOrName(codeScanner, NumberSerial.IdOrder);

                        if (idOrderBom == -1)
                        {
                            _dialogService.ShowMessage("Nie znaleziono bomu");
                            return;
                        }
                        else
                        {
                            var itemInBomSerial = _orderBomServices.GetBomInfoBySerialNumberId(NumberSerial.IdNumber).FirstOrDefault(x => x.BomItemId == idOrderBom);

                            if (itemInBomSerial == null)
                            {
                                _dialogService.ShowMessage("Nie znaleziono bomu");
                                return;
                            }

                            var scannerWindow = new ScannerBomView
                            {
                                Width = View.ActualWidth - 200,
                                Height = View.ActualHeight - 100
                            };

                            var scannerBomViewModel = Ioc.Default.GetRequiredService<ScannerBomViewModel>();
                            scannerBomViewModel.InfoToDocument = new InfoToDocument
                            {
                                IdOrderBom = itemInBomSerial.BomItemId,
                                IdOrder = NumberSerial.IdOrder,
                                IdSite = itemInBomSerial.SourceSiteId,
                                IdItem = itemInBomSerial.ItemId
                            };
                            scannerBomViewModel.ShoppingCart = ItemsToDocument;
                            scannerBomViewModel.NumberSerial = NumberSerial;
                            scannerBomViewModel.Step = 1;

                            var result = scannerWindow.ShowDialog();

                            if (result.HasValue && result.Value)
                            {
                                RefreshQty();
                            }
                        }
                    }

                    // In the site area the code is matched, ignoring case, against the delivery
                    // codes at the selected item's source site, and the dialog opens at step 2
                    // with that delivery. AreaSearch 2 has no scanner action in this handler.
                    if (AreaSearch == 1 && SelectedBomItem != null)
                    {
                        var delivery = _orderBomServices.GetDeliveryInfoBySiteIdAndItemId(SelectedBomItem.SourceSiteId, SelectedBomItem.ItemId).FirstOrDefault(x => x.DeliveryCode?.ToUpper() == codeScanner.ToUpper());

                        if (delivery == null)
                        {
                            _dialogService.ShowMessage("Nie znaleziono dostawy");
                            return;
                        }
                        else
                        {
                            var scannerWindow = new ScannerBomView
                            {
                                Width = View.ActualWidth - 200,
                                Height = View.ActualHeight - 100
                            };

                            var scannerBomViewModel = Ioc.Default.GetRequiredService<ScannerBomViewModel>();
                            scannerBomViewModel.InfoToDocument = new InfoToDocument
                            {
                                IdOrderBom = SelectedBomItem.BomItemId,
                                IdOrder = NumberSerial.IdOrder,
                                IdSite = SelectedBomItem.SourceSiteId,
                                IdItem = SelectedBomItem.ItemId,
                                IdDelivery = delivery.IdDelivery
                            };
                            scannerBomViewModel.ShoppingCart = ItemsToDocument;
                            scannerBomViewModel.NumberSerial = NumberSerial;
                            scannerBomViewModel.Step = 2;

                            var result = scannerWindow.ShowDialog();

                            if (result.HasValue && result.Value)
                            {
                                RefreshQty();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole screen state in order: panel flags, shell title, tile sizes, an empty
        /// basket, new list sources with their filters, and finally the data.
        /// </summary>
        private void SetConfigurationView()
        {
            IsConfigOpen = false;
            // Going through the AreaSearch setter also focuses the search box and shows or closes
            // the keyboards.
            AreaSearch = 0;

            ChangeAreaView("Delivery");

            Shell = Ioc.Default.GetRequiredService<IShellViewModel>();

            // ?? binds tighter than ?:, so a null number is treated as false and gives "PN".
            var prefix = NumberSerial?.IsNumberSeries ?? false ? "SN" : "PN";

            if (Shell != null)
                Shell.NavigationService.Title = $"{prefix}: {NumberSerial?.Number}";

            // Example: a grid 1000 wide and 800 high gives tiles of (1000 - 100 - 20) / 3 = 293 by
            // 800 / 4 = 200.
            WidthItemInList = CalcWidth(View.GridItem.ActualWidth, 3);
            HeightItemInList = CalcHeight(View.GridItem.ActualHeight, 4);

            WidthItemInRightList = CalcWidth(View.GridItem_Right.ActualWidth, 1);
            HeightItemInRightList = CalcHeight(View.GridItem_Right.ActualHeight - 60, 4);

            // The basket must be reset before the data loads, because selecting the first item
            // subtracts basket quantities from the loaded counts.
            ItemsToDocument = new List<InfoToDocument>();
            ItemsToDocumentCount = 0;

            BomItemCollection = new CollectionViewSource();
            BomItemCollection.Source =  new System.Collections.ObjectModel.ObservableCollection<BomItemDCOD>();
            BomSiteCollection = new CollectionViewSource();
            BomSiteCollection.Source = new System.Collections.ObjectModel.ObservableCollection<BomSite>();
            BomDeliveryCollection = new CollectionViewSource();
            BomDeliveryCollection.Source = new System.Collections.ObjectModel.ObservableCollection<BomDelivery>();

            // Filters are attached after each Source is set to an empty collection. They stay
            // attached when GetDataFromApi and the select methods replace Source later.
            BomItemCollection.Filter += BomItemFilter;
            BomSiteCollection.Filter += BomSiteFilter;
            BomDeliveryCollection.Filter += BomDeliveryFilter;

            GetDataFromApi();
        }

        /// <summary>
        /// Loads the BOM lines for this serial number and selects the first one. For an empty BOM,
        /// null is passed and the selection is left unset.
        /// </summary>
        private void GetDataFromApi()
        {
            BomItemCollection.Source = _orderBomServices.GetBomInfoBySerialNumberId(NumberSerial.IdNumber).ToObservableCollection();
            SetSelectBomItem((BomItemCollection.Source as IEnumerable<BomItemDCOD>).FirstOrDefault());
        }

        /// <summary>
        /// Marks the item by ItemId, loads the sites that stock it and selects the BOM's source
        /// site. Each site's SiteStateTrading is reduced by this item's basket lines there; for
        /// example, 20 on hand with 5 in the basket shows 15.
        /// </summary>
        private void SetSelectBomItem(object arg)
        {
            if (arg != null && BomItemCollection.Source is IEnumerable<BomItemDCOD> bomCollection && arg is BomItemDCOD bomItem)
            {
                foreach (var bom in bomCollection)
                    bom.IsSelected = false;

                var bomFromView = bomCollection.FirstOrDefault(x => x.ItemId == bomItem.ItemId);

                if(bomFromView != null)
                {
                    bomFromView.IsSelected = true;
                    SelectedBomItem = bomFromView;

                    var siteList = _inventoryService.GetSitesByIdtw(bomFromView.ItemId);

                    // With the IssueInventoryChange permission every returned site is offered and
                    // marked available. Without it only the BOM's source site is kept.
                    if( _userPermissionService.CheckPermission(_userRepository.SelectedUser.ID, "IssueInventoryChange"))
                    {
                        foreach (var item in siteList ?? new List<BomSite>())
                        {
                            item.IsAvailable = true;

                            item.SiteStateTrading -= ItemsToDocument
                                .Where(x => x.IdSite == item.Id && x.IdItem == bomItem.ItemId)
                                .Sum(x => x.Qty);
                        }
                    }
                    else
                    {
                        siteList = siteList.Where(x => x.Id == bomItem.SourceSiteId).ToList();
                        foreach (var item in siteList)
                            item.SiteStateTrading -= ItemsToDocument.Where(x => x.IdSite == item.Id && x.IdItem == bomItem.ItemId).Sum(x => x.Qty);
                    }

                    var siteFromBom = siteList.FirstOrDefault(x => x.Id == bomFromView.SourceSiteId);

                    if(siteFromBom != null)
                        siteFromBom.IsAvailable = true;

                    // OrderBy is stable and false sorts before true, so sites marked available are
                    // placed after the rest.
                    BomSiteCollection.Source = siteList.OrderBy(x => x.IsAvailable).ToList().ToObservableCollection();

                    // If the source site is not in the list, null is passed. SelectedBomSite and
                    // the delivery list then keep their earlier values.
                    SetSelectBomSite(siteFromBom);
                }
            }
        }

        /// <summary>
        /// Works like SetSelectBomItem, but the site is chosen from the item's SelectedSiteId
        /// first. User taps, fills and set entry use this one, while the first load and RefreshQty
        /// use SetSelectBomItem.
        /// </summary>
        private void SetSelectBomItemWithSelectedSite(object arg)
        {
            if (arg != null && BomItemCollection.Source is IEnumerable<BomItemDCOD> bomCollection && arg is BomItemDCOD bomItem)
            {
                foreach (var bom in bomCollection)
                    bom.IsSelected = false;

                var bomFromView = bomCollection.FirstOrDefault(x => x.ItemId == bomItem.ItemId);

                if (bomFromView != null)
                {
                    bomFromView.IsSelected = true;
                    SelectedBomItem = bomFromView;

                    var siteList = _inventoryService.GetSitesByIdtw(bomFromView.ItemId);

                    if (_userPermissionService.CheckPermission(_userRepository.SelectedUser.ID, "IssueInventoryChange"))
                    {
                        foreach (var item in siteList ?? new List<BomSite>())
                        {
                            item.IsAvailable = true;

                            item.SiteStateTrading -= ItemsToDocument
                                .Where(x => x.IdSite == item.Id && x.IdItem == bomItem.ItemId)
                                .Sum(x => x.Qty);
                        }
                    }
                    else
                    {
                        siteList = siteList.Where(x => x.Id == bomItem.SourceSiteId).ToList();
                        foreach (var item in siteList)
                            item.SiteStateTrading -= ItemsToDocument.Where(x => x.IdSite == item.Id && x.IdItem == bomItem.ItemId).Sum(x => x.Qty);
                    }

                    // Example: with SelectedSiteId 7 and SourceSiteId 3, site 7 is chosen when it
                    // is in the list, and site 3 otherwise.
                    var siteFromBom = siteList.FirstOrDefault(x => x.Id == bomFromView.SelectedSiteId) ?? siteList.FirstOrDefault(x => x.Id == bomFromView.SourceSiteId);

                    if (siteFromBom != null)
                        siteFromBom.IsAvailable = true;

                    BomSiteCollection.Source = siteList.OrderBy(x => x.IsAvailable).ToList().ToObservableCollection();
                  
                    SetSelectBomSite(siteFromBom);
                }
            }
        }

        /// <summary>
        /// Marks the site by Id, loads the deliveries for that site and the selected item, reduces
        /// each by the matching basket lines and selects the first delivery.
        /// </summary>
        private void SetSelectBomSite(object arg)
        {
            if (arg != null && BomSiteCollection.Source is IEnumerable<BomSite> siteCollection && arg is BomSite bomSite)
            {
                foreach (var site in siteCollection)
                    site.IsSelected = false;

                var siteFromView = siteCollection.FirstOrDefault(x => x.Id == bomSite.Id);
                

                if (siteFromView != null)
                {
                    siteFromView.IsSelected = true;
                    SelectedBomSite = siteFromView;

                    // SelectedBomItem must already be set, because its ItemId is part of the
                    // delivery query.
                    BomDeliveryCollection.Source = _orderBomServices.GetDeliveryInfoBySiteIdAndItemId(siteFromView.Id, SelectedBomItem.ItemId).ToObservableCollection();

                    foreach (var item in BomDeliveryCollection.Source as IEnumerable<BomDelivery> ?? new List<BomDelivery>())
                    {
                        // Basket lines are matched by site and delivery only, not by item.
                        item.Qty -= ItemsToDocument.
                            Where(x => x.IdSite == item.IdSite && x.IdDelivery == item.IdDelivery)
                            .Sum(x => x.Qty);
                    }

                    // The first delivery is selected even when it is empty. AddUnitQTY later
                    // switches to one that has stock.
                    SetSelectBomDelivery((BomDeliveryCollection.Source as IEnumerable<BomDelivery>).FirstOrDefault());
                }
            }
        }

        /// <summary>
        /// Marks the delivery by IdDelivery and then re-marks the site named by the delivery's
        /// IdSite, so the site selection follows the delivery.
        /// </summary>
        private void SetSelectBomDelivery(object arg)
        {
            if (arg != null && BomDeliveryCollection.Source is IEnumerable<BomDelivery> deliveryCollection && arg is BomDelivery bomDelivery)
            {
                foreach (var delivery in deliveryCollection)
                    delivery.IsSelected = false;

                var deliveryFromView = deliveryCollection.FirstOrDefault(x => x.IdDelivery == bomDelivery.IdDelivery);

                if (deliveryFromView != null)
                {
                    deliveryFromView.IsSelected = true;
                    SelectedBomDelivery = deliveryFromView;

                    foreach (var site in BomSiteCollection.Source as IEnumerable<BomSite> ?? new List<BomSite>())
                        site.IsSelected = false;
                    SelectedBomSite = (BomSiteCollection.Source as IEnumerable<BomSite>).FirstOrDefault(x => x.Id == deliveryFromView.IdSite);
                    SelectedBomSite.IsSelected = true;
                }
            }

            // A null argument clears the selection. A delivery that is not in the list leaves the
            // current selection unchanged.
            if(arg == null)
                SelectedBomDelivery = null;
        }

        /// <summary>
        /// Recomputes each item's QtyToRelease as the sum of basket lines with its BOM id; the seed
        /// of 0 gives 0 when there are none, and lines of 2 and 3 give 5. Reselecting every item in
        /// turn reloads the lists and leaves the last item selected.
        /// </summary>
        private void RefreshQty()
        {
            if (BomItemCollection.Source is IEnumerable<BomItemDCOD> bomCollection && bomCollection != null && bomCollection.Count() > 0)
            {
                foreach (var bom in bomCollection)
                {
                    bom.QtyToRelease = ItemsToDocument.Where(x => x.IdOrderBom == bom.BomItemId).Select(x => x.Qty).Aggregate((decimal)0, (a, b) => a + b);
                    SetSelectBomItem(bom);
                }

                if (ItemsToDocument != null)
                {
                    ItemsToDocumentCount = ItemsToDocument.Where(x => x.Qty != 0).Count();
                }
            }
        }

        /// <summary>
        /// Takes 100 off the width plus 10 for each gap between columns, divides by the column
        /// count and truncates to a whole number. For example, 1000 with 3 columns gives 293.
        /// </summary>
        private double CalcWidth(double width, int columnCount) => (int)((width - 100 - (columnCount - 1) * 10) / columnCount);

        /// <summary>
        /// Truncates to a whole number. For example, 810 over 4 rows gives 202.
        /// </summary>
        private double CalcHeight(double height, int rowCount) => (int)(height / rowCount);

        /// <summary>
        /// In scanner mode, or when another area is being searched, it returns without touching
        /// Accepted, which defaults to true, so every item stays visible.
        /// </summary>
        private void BomItemFilter(object sender, FilterEventArgs e)
        {
            if (ScannerMode) return;
            if (AreaSearch != 0) return;

            if (string.IsNullOrEmpty(ChangeTextSearch))
            {
                e.Accepted = true;
            }
            else
            {
                // The search matches, ignoring case, any part of the code or the name. "ab"
                // matches code "XAB1". Rows with both fields empty are hidden while a search is
                // active.
                var item = e.Item as BomItemDCOD;

                if (item == null)
                {
                    e.Accepted = true;
                }
                else if (string.IsNullOrEmpty(item.ItemName) && string.IsNullOrEmpty(item.ItemCode))
                {
                    e.Accepted = false;
                }
                else if (!string.IsNullOrEmpty(item.ItemName) && !string.IsNullOrEmpty(item.ItemCode) && (item.ItemCode.ToUpper().Contains(ChangeTextSearch.ToUpper()) || item.ItemName.ToUpper().Contains(ChangeTextSearch.ToUpper())))
                {
                    e.Accepted = true;
                }
                else if ((string.IsNullOrEmpty(item.ItemName) && item.ItemCode.ToUpper().Contains(ChangeTextSearch.ToUpper())) || (string.IsNullOrEmpty(item.ItemCode) && item.ItemName.ToUpper().Contains(ChangeTextSearch.ToUpper())))
                {
                    e.Accepted = true;
                }
                else
                {
                    e.Accepted = false;
                }
            }
        }

        /// <summary>
        /// Runs once per site on each refresh and recomputes the site sum and basket count every
        /// time, before any area check.
        /// </summary>
        private void BomSiteFilter(object sender, FilterEventArgs e)
        {
            if (BomSiteCollection.Source is IEnumerable<BomSite> bomCollection && bomCollection != null && bomCollection.Count() > 0)
            {
                SumQTYSite = bomCollection.Sum(x => x.SiteStateTrading);
            }

            if (ItemsToDocument != null)
            {
                ItemsToDocumentCount = ItemsToDocument.Where(x => x.Qty != 0).Count();
            }

            if (ScannerMode) return;
            if (AreaSearch != 1) return;

            if (string.IsNullOrEmpty(ChangeTextSearch))
            {
                e.Accepted = true;
            }
            else
            {
                var item = e.Item as BomSite;

                if (item == null)
                {
                    e.Accepted = true;
                }
                else if (string.IsNullOrEmpty(item.SiteName) && string.IsNullOrEmpty(item.SiteCode))
                {
                    e.Accepted = false;
                }
                else if (!string.IsNullOrEmpty(item.SiteName) && !string.IsNullOrEmpty(item.SiteCode) && (item.SiteCode.ToUpper().Contains(ChangeTextSearch.ToUpper()) || item.SiteName.ToUpper().Contains(ChangeTextSearch.ToUpper())))
                {
                    e.Accepted = true;
                }
                else if ((string.IsNullOrEmpty(item.SiteName) && item.SiteCode.ToUpper().Contains(ChangeTextSearch.ToUpper())) || (string.IsNullOrEmpty(item.SiteCode) && item.SiteName.ToUpper().Contains(ChangeTextSearch.ToUpper())))
                {
                    e.Accepted = true;
                }
                else
                {
                    e.Accepted = false;
                }
            }
        }

        /// <summary>
        /// Recomputes the delivery sum and basket count like the site filter. When the delivery
        /// area is searched, only DeliveryCode is matched, ignoring case.
        /// </summary>
        private void BomDeliveryFilter(object sender, FilterEventArgs e)
        {
            if (BomDeliveryCollection.Source is IEnumerable<BomDelivery> bomCollection && bomCollection != null && bomCollection.Count() > 0)
            {
                SumQTYDelivery = bomCollection.Sum(x => x.Qty);
            }

            if (ItemsToDocument != null)
            {
                ItemsToDocumentCount = ItemsToDocument.Where(x => x.Qty != 0).Count();
            }

            if (ScannerMode) return;
            if (AreaSearch != 2) return;

            if (string.IsNullOrEmpty(ChangeTextSearch))
            {
                e.Accepted = true;
            }
            else
            {
                var item = e.Item as BomDelivery;

                if (item == null)
                {
                    e.Accepted = true;
                }
                else if (!string.IsNullOrEmpty(item.DeliveryCode) && item.DeliveryCode.ToUpper().Contains(ChangeTextSearch.ToUpper()))
                {
                    e.Accepted = true;
                }
                else
                {
                    e.Accepted = false;
                }
            }
        }
    }
}
