/*
 * Lets the user pick quantities of bill-of-material items, and the delivery positions they came
 * from, to return against a serial or part number, then builds correction documents for them.
 * Loaded fills two filtered CollectionViewSources, one for items and one for deliveries, and
 * selects the first item. Each item selection reloads that item's deliveries and subtracts the
 * quantities already pending. AddUnitQTY and MinusUnitQTY move quantities between collected and
 * to-return and keep the selected item, its deliveries and the pending ItemsToDocument list in
 * step. The numeric keyboard feeds these methods through a hidden text box, and MakeInventoryDoc
 * sends the pending list to the document service. View and NumberSerial must be set before Loaded
 * runs, because it reads both without null checks.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Sage.PL.Reports.Keyboard.Interfaces;
using Lorvomex.MF.Reports.Common;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Interface.IDialogBox;
using Lorvomex.MF.Reports.Interface.ILocator;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Interface.IViewModel;
using Lorvomex.MF.Reports.Models.Document;
using Lorvomex.MF.Reports.Models.Order;
using Lorvomex.MF.Reports.Models.Site;
using Lorvomex.MF.Reports.Views.Views.InventoryDCOD;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Lorvomex.MF.Reports.Views.ViewModels.InventoryDCOD
{
    /// <summary>
    /// Holds the screen state that the view binds to. Every quantity change stays in memory in
    /// ItemsToDocument and the bound models until MakeInventoryDoc sends it.
    /// </summary>
    public class IssueCorrectionInventoryViewModel : ObservableObject
    {

        /// <summary>
        /// Services taken in the constructor; _settingsService is assigned last in the constructor
        /// and is only read when a document is created.
        /// </summary>
        private readonly IKeyboardServices _keyboardServices;
        private readonly IOrderBomServices _orderBomServices;
        private readonly IInventoryService _inventoryService;
        private readonly IDialogService _dialogService;
        private readonly IDocumentService _documentService;
        private readonly INumericKeyboardServices _numericKeyboardServices;
        private readonly INavigationService _navigationService;
        private readonly ISettingsService _settingsService;

        public ILanguageManager LanguageManager { get; }
        public IssueCorrectionInventoryViewModel(IKeyboardServices keyboardServices,
            ILanguageManager languageManager,
            IOrderBomServices orderBomServices,
            IInventoryService inventoryService,
            IDialogService dialogService,
            IDocumentService documentService,
            INumericKeyboardServices numericKeyboardServices,
            INavigationService navigationService,
            ISettingsService settingsService)
        {
            _keyboardServices = keyboardServices;
            _orderBomServices = orderBomServices;
            _inventoryService = inventoryService;
            _dialogService = dialogService;
            _documentService = documentService;
            _numericKeyboardServices = numericKeyboardServices;
            _navigationService = navigationService;
            LanguageManager = languageManager;

            // Each command wraps a private method. Most of these methods read View,
            // BomItemCollection or ItemsToDocument, which only exist once Loaded has run.
            LoadedCommand = new RelayCommand(Loaded);
            UnloadedCommand = new RelayCommand(Unloaded);
            ChangeColumnCountCommand = new RelayCommand<object>(ChangeColumnCount);
            OpenConfigCommand = new RelayCommand(OpenConfig);
            ShowKeyboardCommand = new RelayCommand(ShowKeyboard);
            SelectBomItemCommand = new RelayCommand<object>(SelectBomItem);
            SelectBomSiteCommand = new RelayCommand<object>(SelectBomSite);
            AddUnitQTYCommand = new RelayCommand<object>(AddUnitQTY);
            MinusUnitQTYCommand = new RelayCommand<object>(MinusUnitQTY);
            MakeInventoryDocCommand = new RelayCommand(MakeInventoryDoc);
            ClearSerachFiledCommand = new RelayCommand(ClearSerachFiled);
            RefreshCommand = new RelayCommand(Refresh);
            FillQuantitiesCommand = new RelayCommand(FillQuantities);
            TextChangedFromNumericKeyboardCommand = new RelayCommand<object>(TextChangedFromNumericKeyboard);
            ClearTextSerachCommand = new RelayCommand(ClearTextSerach);

            // Both hooks are invoked with the null-conditional operator, so leaving them null just
            // skips the extra steps around document creation.
            BeforeCreateDocumentDelegate = null;
            AfterCreateDocumentDelegate = null;

            _settingsService = settingsService;
        }

        #region[Commands]

        public ICommand LoadedCommand { get; set; }
        public ICommand UnloadedCommand { get; set; }
        public ICommand ChangeColumnCountCommand { get; set; }
        public ICommand ChangeAreaViewCommand { get; set; }
        public ICommand OpenConfigCommand { get; set; }
        public ICommand ShowKeyboardCommand { get; set; }
        public ICommand SelectBomItemCommand { get; set; }
        public ICommand SelectBomSiteCommand { get; set; }
        public ICommand AddUnitQTYCommand { get; set; }
        public ICommand MinusUnitQTYCommand { get; set; }
        public ICommand MakeInventoryDocCommand { get; set; }
        public ICommand ClearSerachFiledCommand { get; set; }
        public ICommand RefreshCommand { get; set; }
        public ICommand FillQuantitiesCommand { get; set; }
        public ICommand TextChangedFromNumericKeyboardCommand { get; set; }
        public ICommand ClearTextSerachCommand { get; set; }

        #endregion

        #region[Props]
        /// <summary>
        /// Called in MakeInventoryDoc with the pending list and a description passed by ref, before
        /// the document service runs.
        /// </summary>
        public IssueCorrectionDCODBeforeCreateDocumentDelegate BeforeCreateDocumentDelegate { get; set; }
        /// <summary>
        /// Receives the list of ints returned by the document service, and only when creation
        /// succeeded.
        /// </summary>
        public IssueCorrectionDCODAfterCreateDocumentDelegate AfterCreateDocumentDelegate { get; set; }
        public IShellViewModel Shell { get; set; } = default;
        /// <summary>
        /// Public field that must be assigned before Loaded; its grids give the tile sizes,
        /// TB_Hidden takes numeric keyboard input and TB_TextSearch is cleared by ClearTextSerach.
        /// </summary>
        public IssueCorrectionInventoryView View = default;
        /// <summary>
        /// IdNumber is the key for every service lookup here; IsNumberSeries picks the "SN" or "PN"
        /// title prefix.
        /// </summary>
        private NumberSerial _numberSerial = default;
        private double _widthItemInList = default;
        private double _heightItemInList = default;
        private double _widthItemInRightList = default;
        private double _heightItemInRightList = default;
        private bool _isConfigOpen = default;
        private CollectionViewSource _bomItemCollection = default;
        private CollectionViewSource _bomSiteCollection = default;
        /// <summary>
        /// 0 lets BomItemFilter apply the search text and 1 lets BomSiteFilter apply it. With any
        /// other value both filters return without setting Accepted.
        /// </summary>
        private int _areaSearch = default;
        private bool _isInventoryAreaActive = default;
        private bool _isDeliveryAreaActive = default;
        private bool _progressBarVisibility = default;
        private string _progressBarText = default;
        private string _changeTextSearch = default;

        private BomItemToReturn _selectedBomItem = default;
        private DeliveryToReturn _selectedDocument = default;

        public NumberSerial NumberSerial
        {
            get => _numberSerial;
            set
            {
                _numberSerial = value;
                OnPropertyChanged(nameof(NumberSerial));
            }
        }
        public CollectionViewSource BomItemCollection
        {
            get => _bomItemCollection;
            set
            {
                _bomItemCollection = value;
                OnPropertyChanged(nameof(BomItemCollection));
            }
        }
        public CollectionViewSource BomSiteCollection
        {
            get => _bomSiteCollection;
            set
            {
                _bomSiteCollection = value;
                OnPropertyChanged(nameof(BomSiteCollection));
            }
        }
        /// <summary>
        /// Pending corrections, one entry per item, site Id and document position. Loaded and
        /// MinusUnitQTY replace the whole list, so a held reference can go stale.
        /// </summary>
        public List<InfoToDocumentCorrection> ItemsToDocument { get; set; }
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
            get => _isConfigOpen;
            set
            {
                _isConfigOpen = value;
                OnPropertyChanged(nameof(IsConfigOpen));
            }
        }
        public int AreaSearch
        {
            get => _areaSearch;
            set
            {
                _areaSearch = value;
                OnPropertyChanged(nameof(AreaSearch));
            }
        }
        public bool IsInventoryAreaActive
        {
            get => _isInventoryAreaActive;
            set
            {
                _isInventoryAreaActive = value;
                OnPropertyChanged(nameof(IsInventoryAreaActive));
            }
        }
        public bool IsDeliveryAreaActive
        {
            get => _isDeliveryAreaActive;
            set
            {
                _isDeliveryAreaActive = value;
                OnPropertyChanged(nameof(IsDeliveryAreaActive));
            }
        }
        public bool ProgressBarVisibility
        {
            get => _progressBarVisibility;
            set
            {
                _progressBarVisibility = value;
                OnPropertyChanged(nameof(ProgressBarVisibility));
            }
        }
        public string ProgressBarText
        {
            get => _progressBarText;
            set
            {
                _progressBarText = value;
                OnPropertyChanged(nameof(ProgressBarText));
            }
        }
        /// <summary>
        /// Refreshing both views re-runs both filters with the new text. The collections are
        /// created in Loaded, so this setter expects Loaded to have run first.
        /// </summary>
        public string ChangeTextSearch
        {
            get => _changeTextSearch;
            set
            {
                _changeTextSearch = value;

                BomItemCollection.View.Refresh();
                BomSiteCollection.View.Refresh();
                OnPropertyChanged(nameof(ChangeTextSearch));
            }
        }
        public BomItemToReturn SelectedBomItem
        {
            get => _selectedBomItem;
            set
            {
                _selectedBomItem = value;
                OnPropertyChanged(nameof(SelectedBomItem));
            }
        }
        public DeliveryToReturn SelectedDocument
        {
            get => _selectedDocument;
            set
            {
                _selectedDocument = value;
                OnPropertyChanged(nameof(SelectedDocument));
            }
        }

        #endregion

        #region[Methods]

        /// <summary>
        /// Rebuilds the whole screen from the services, which drops any pending quantities. Refresh
        /// and a successful MakeInventoryDoc use this to reset.
        /// </summary>
        private void Loaded()
        {
            // While this screen is shown, the shell's return action goes back to the
            // "IssueChoiceSnView" view.
            _navigationService.ReturnCommand = new RelayCommand(() =>
            {
                _navigationService.SetViewCommand.Execute("IssueChoiceSnView");
            });

            IsConfigOpen = false;
            AreaSearch = 0;

            Shell = Ioc.Default.GetRequiredService<IShellViewModel>();
            // For example, IsNumberSeries true and Number 123 give the title "SN: 123"; a null
            // NumberSerial gives "PN: " with nothing after it.
            string name = NumberSerial?.IsNumberSeries == true ? "SN" : "PN";
            if (Shell != null) Shell.NavigationService.Title = $"{name}: {NumberSerial?.Number}";

            WidthItemInList = CalcWidth(View.GridItem.ActualWidth, 3);
            HeightItemInList = CalcHeight(View.GridItem.ActualHeight, 4);
            WidthItemInRightList = CalcWidth(View.GridItem_Right.ActualWidth, 1);
            // 23 is taken off the right grid's height before it is split into four rows.
            HeightItemInRightList = CalcHeight(View.GridItem_Right.ActualHeight - 23, 4);

            // The filters are attached to new CollectionViewSource objects before the sources are
            // filled. They stay attached when Source is later swapped.
            ItemsToDocument = new List<InfoToDocumentCorrection>();
            BomItemCollection = new CollectionViewSource();
            BomItemCollection.Source = new ObservableCollection<BomItemToReturn>();
            BomItemCollection.Filter += BomItemFilter;
            BomSiteCollection = new CollectionViewSource();
            BomSiteCollection.Source = new ObservableCollection<DeliveryToReturn>();
            BomSiteCollection.Filter += BomSiteFilter;


            BomItemCollection.Source = _orderBomServices.GetBomInfoToReturnBySerialNumberId(NumberSerial.IdNumber).ToObservableCollection();
            // Selecting the first item also loads its deliveries; an empty result gives null, and
            // SetSelectBomItem then does nothing.
            BomItemToReturn bomItem = (BomItemCollection.Source as IEnumerable<BomItemToReturn>).FirstOrDefault();
            SetSelectBomItem(bomItem);

        }
        /// <summary>
        /// Only the text keyboard is closed here; the numeric keyboard is left as it is.
        /// </summary>
        private void Unloaded()
        {
            if (_keyboardServices.IsKeyboardOpen) _keyboardServices.CloseKeyboard();
            if (Shell != null) Shell.NavigationService.Title = string.Empty;
        }
        /// <summary>
        /// The argument is a column count as a string. For example "2" with an ActualWidth of 700
        /// gives (700 - 100 - 10) / 2 = 295. Text that doesn't parse is ignored.
        /// </summary>
        private void ChangeColumnCount(object arg)
        {
            if (arg is string valueString && int.TryParse(valueString, out int columnCount))
                WidthItemInList = CalcWidth(View.GridItem.ActualWidth, columnCount);
        }
        private void OpenConfig()
        {
            IsConfigOpen = !IsConfigOpen;
        }
        private void ShowKeyboard()
        {
            _keyboardServices.ShowKeyboard();
        }
        /// <summary>
        /// TB_Hidden is cleared before the keyboard opens so the next typed value starts fresh.
        /// TextChangedFromNumericKeyboard ignores the empty text that clearing produces.
        /// </summary>
        private void SelectBomItem(object arg)
        {
            View.TB_Hidden.Text = "";
            if (!_numericKeyboardServices.IsNumericKeyboardOpen) _numericKeyboardServices.Show(View.TB_Hidden);
            SetSelectBomItem(arg);
        }
        private void SelectBomSite(object arg)
        {
            View.TB_Hidden.Text = "";
            if (!_numericKeyboardServices.IsNumericKeyboardOpen) _numericKeyboardServices.Show(View.TB_Hidden);
            SetSelectBomSite(arg);
        }
        /// <summary>
        /// Moves up to the requested amount from the selected item's collected quantity to its
        /// to-return quantity. The amount is taken from the selected delivery first and then from
        /// other deliveries through recursion. Example: item collected 10, delivery A 3, delivery B
        /// 5, request 6: A gives 3, leaving 3; the recursive call finds A empty, selects B and
        /// takes the other 3.
        /// </summary>
        private void AddUnitQTY(object arg)
        {
            if (arg is not null
                && arg is string qtyString
                && decimal.TryParse(qtyString, out decimal remainingQty)
                && BomItemCollection.Source is IEnumerable<BomItemToReturn> bomItemCollection
                && remainingQty > decimal.Zero)
            {
                BomItemToReturn bomFromView = bomItemCollection.FirstOrDefault(x => x.IsSelected);
                if (bomFromView is not null && SelectedDocument is not null && bomFromView.QtyCollected > decimal.Zero)
                {
                    // If the selected delivery has nothing left, the first delivery with stock is
                    // selected and the full amount is retried. If no delivery has stock, nothing
                    // moves.
                    if (SelectedDocument.QtyCollected == decimal.Zero)
                    {
                        DeliveryToReturn deliveryWithStock = (BomSiteCollection.Source as IEnumerable<DeliveryToReturn>).FirstOrDefault(x => x.QtyCollected > decimal.Zero);
                        if (deliveryWithStock is not null)
                        {
                            SetSelectBomSite(deliveryWithStock);
                            AddUnitQTY($"{remainingQty}");
                        }
                        return;
                    }
                    // The amount can never exceed the item's collected quantity, so it can't go
                    // negative.
                    if (remainingQty > bomFromView.QtyCollected) remainingQty = bomFromView.QtyCollected;

                    decimal qty = 0m;
                    if (remainingQty > SelectedDocument.QtyCollected)
                    {
                        qty = SelectedDocument.QtyCollected;
                        remainingQty -= qty;
                    }
                    else
                    {
                        qty = remainingQty;
                        remainingQty = 0m;
                    }

                    // All three counters change by the same amount, so item and delivery totals
                    // match what is recorded in ItemsToDocument.
                    bomFromView.QtyCollected -= qty;
                    SelectedDocument.QtyCollected -= qty;
                    bomFromView.QtyToReturn += qty;

                    // Repeated adds for the same item, site and position add to one entry. A new
                    // entry copies the item and pricing details from the selected delivery.
                    InfoToDocumentCorrection infoDocument = ItemsToDocument.FirstOrDefault(x => x.IdItem == bomFromView.ItemId && x.IdSite == SelectedDocument.Id && x.DocumentPosId == SelectedDocument.DocumentPosId);
                    if (infoDocument != null)
                        infoDocument.Qty += qty;
                    else
                        ItemsToDocument.Add(new InfoToDocumentCorrection
                        {
                            IdItem = SelectedBomItem.ItemId,
                            IdOrder = SelectedBomItem.OrderId,
                            OrderDocNumber = bomFromView.OrderDocNumber,
                            IdOrderBom = SelectedBomItem.BomItemId,
                            IdSite = SelectedDocument.Id,
                            Qty = qty,
                            DocumentId = SelectedDocument.DocumentId,
                            DocumentPosId = SelectedDocument.DocumentPosId,
                            ItemCode = SelectedDocument.ItemCode,
                            ItemName = SelectedDocument.ItemName,
                            ItemUom = SelectedDocument.ItemUom,
                            ItemPrice = SelectedDocument.ItemPrice,
                            DocumentPosLp = SelectedDocument.DocumentPosLp
                        });
                }
                // Any remainder at this point means the selected delivery was used up, so the
                // recursive call goes through the switch-delivery branch above.
                if (remainingQty > decimal.Zero && bomFromView is not null && SelectedDocument is not null && bomFromView.QtyCollected > decimal.Zero) AddUnitQTY($"{remainingQty}");
            }
        }

        /// <summary>
        /// Reverses AddUnitQTY. The amount is capped at the total pending for the item across all
        /// positions and taken back from the pending entries. Entries for the selected delivery
        /// position are used first, then the rest, newest first.
        /// </summary>
        private void MinusUnitQTY(object arg)
        {
            if (arg is not null
                && arg is string qtyString
                && decimal.TryParse(qtyString, out decimal remainingQty)
                && BomItemCollection.Source is IEnumerable<BomItemToReturn> bomItemCollection
                && remainingQty > decimal.Zero)
            {
                BomItemToReturn bomFromView = bomItemCollection.FirstOrDefault(x => x.IsSelected);
                if (bomFromView is not null && SelectedDocument is not null && bomFromView.QtyToReturn != decimal.Zero)
                {
                    decimal allDocumentQty = ItemsToDocument.Where(x => x.IdItem == bomFromView.ItemId && x.Qty > decimal.Zero).Sum(x => x.Qty);
                    if (remainingQty > allDocumentQty) remainingQty = allDocumentQty;

                    // Reverse makes the newest entries come first, so the latest additions are
                    // undone first.
                    List<InfoToDocumentCorrection> infoDocuments = ItemsToDocument.Where(x => x.IdItem == bomFromView.ItemId && x.Qty > decimal.Zero).Reverse().ToList();
                    List<InfoToDocumentCorrection> infoDocumentsForItem = infoDocuments
                        .Where(x => x.DocumentPosId == SelectedDocument.DocumentPosId)
                        .ToList() ?? new List<InfoToDocumentCorrection>();
                    // Moving each matching entry to index 0 puts the selected position's entries
                    // first, in reverse of their order in infoDocuments.
                    foreach (InfoToDocumentCorrection infoDocument in infoDocumentsForItem)
                    {
                        infoDocuments.Remove(infoDocument);
                        infoDocuments.Insert(0, infoDocument);
                    }

                    // Example: entries A 3 then B 3, with B selected and a request of 4: B gives
                    // back 3 and A gives 1, leaving A at 2 and B at 0.
                    foreach (InfoToDocumentCorrection infoDocument in infoDocuments)
                    {
                        if (remainingQty > decimal.Zero)
                        {
                            decimal qty = 0m;
                            if (infoDocument.Qty < remainingQty)
                            {
                                qty = infoDocument.Qty;
                                remainingQty -= infoDocument.Qty;
                            }
                            else
                            {
                                qty = remainingQty;
                                remainingQty = 0m;
                            }

                            infoDocument.Qty -= qty;
                            bomFromView.QtyToReturn -= qty;
                            bomFromView.QtyCollected += qty;

                            // The delivery is matched by position only and gets its quantity back;
                            // the last delivery touched becomes the selection. A null match does
                            // nothing in SetSelectBomSite.
                            DeliveryToReturn deliveryDoc = (BomSiteCollection.Source as IEnumerable<DeliveryToReturn>).FirstOrDefault(x => x.DocumentPosId == infoDocument.DocumentPosId);
                            if (deliveryDoc != null) deliveryDoc.QtyCollected += qty;
                            SetSelectBomSite(deliveryDoc);
                        }
                    }
                    // Entries brought down to zero are dropped, so the next add for that position
                    // creates a fresh entry.
                    ItemsToDocument = ItemsToDocument.Where(x => x.Qty != decimal.Zero).ToList();
                }
            }
        }
        /// <summary>
        /// An empty list shows a message and stops. Otherwise the pending list is sent only when
        /// NumberSerial is set.
        /// </summary>
        private void MakeInventoryDoc()
        {
            if (ItemsToDocument != null && ItemsToDocument.Count == 0)
            {
                _dialogService.ShowMessage("Brak elementów do korekty :(");
            }
            else if (NumberSerial != null)
            {
                string description = string.Empty;

                // Read from settings under this key and passed as the last argument to document
                // creation.
                bool buffer = _settingsService.CanDocBuffor(Defs.SETTINGS_MANUFACTURE_ISSUECORRECTIONTOBUFOR);

                // The before-create handler can change the pending items and pass back a
                // description by ref. That string is handed on to document creation.
                BeforeCreateDocumentDelegate?.Invoke(ItemsToDocument, ref description);
                // Item1 reports success, and Item2 carries the list of ints handed to the
                // after-create hook.
                Tuple<bool, List<int>> resultQuery = _documentService.CreateIssueDocumentCorrectionForSN(ItemsToDocument, NumberSerial.IdNumber, description, buffer);
                if (resultQuery.Item1)
                {
                    AfterCreateDocumentDelegate?.Invoke(resultQuery.Item2);
                    _dialogService.ShowMessage("Dokument został utworzony pomyślnie");
                    // On success the screen is rebuilt, which clears ItemsToDocument and reloads
                    // quantities from the services.
                    Unloaded();
                    Loaded();
                }
                else _dialogService.ShowMessage("Problem z wystawianiem dokumentów\n nie wszystkie dokumenty zostały wystawione poprawnie");
            }
        }
        private void ClearSerachFiled()
        {
            ChangeTextSearch = string.Empty;
        }
        private void Refresh()
        {
            Unloaded();
            Loaded();
        }
        /// <summary>
        /// Returns everything for every item. First the pending list is cleared and each item's
        /// to-return amount goes back to collected; then each item is selected and its full
        /// collected quantity is requested.
        /// </summary>
        private void FillQuantities()
        {
            if (BomItemCollection.Source is IEnumerable<BomItemToReturn> bomItemsCollection && bomItemsCollection.Count() > 0)
            {
                ItemsToDocument.Clear();
                foreach (BomItemToReturn bomItem in bomItemsCollection)
                {
                    bomItem.QtyCollected += bomItem.QtyToReturn;
                    bomItem.QtyToReturn = decimal.Zero;

                    // Selecting the item reloads its deliveries fresh from the service. Since the
                    // list is now empty, nothing is subtracted from them before AddUnitQTY runs.
                    SetSelectBomItem(bomItem);
                    AddUnitQTY($"{bomItem.QtyCollected}");
                }
            }
        }

        /// <summary>
        /// Turns the number typed on the numeric keyboard into a target pending quantity for the
        /// selected delivery position. The difference from the current amount is then added or
        /// taken back.
        /// </summary>
        private void TextChangedFromNumericKeyboard(object arg)
        {
            if (arg is not null
                && arg is TextChangedEventArgs
                && !string.IsNullOrEmpty(View.TB_Hidden.Text)
                && decimal.TryParse(View.TB_Hidden.Text.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal qty)
                && qty >= decimal.Zero
                && SelectedBomItem != null
                && SelectedDocument != null
                )
            {
                decimal difference = 0m;
                // Example: a pending entry of 5 for this position and a typed 3.5 give a
                // difference of -1.5, which calls MinusUnitQTY("1.5"). With no entry, the whole
                // typed value is added.
                InfoToDocumentCorrection infoToDocument = ItemsToDocument.FirstOrDefault(x => x.DocumentPosId == SelectedDocument.DocumentPosId);
                if (infoToDocument == null) difference = qty;
                else difference = qty - infoToDocument.Qty;

                // The difference is formatted with the current culture, and AddUnitQTY and
                // MinusUnitQTY parse it back the same way.
                if (difference > decimal.Zero) AddUnitQTY($"{difference}");
                if (difference < decimal.Zero) MinusUnitQTY($"{Math.Abs(difference)}");
            }
        }
        /// <summary>
        /// Clears the search box only when the view and box exist.
        /// </summary>
        private void ClearTextSerach()
        {
            if (View != null && View.TB_TextSearch != null)
                View.TB_TextSearch.Clear();
        }

        /// <summary>
        /// Marks the matching item, matched by ItemId, as the only selected one. It then reloads
        /// its deliveries from the service and preselects the delivery whose Id equals the item's
        /// SourceSiteId.
        /// </summary>
        private void SetSelectBomItem(object arg)
        {
            if (arg is not null
                && BomItemCollection.Source is IEnumerable<BomItemToReturn> bomItemCollection
                && arg is BomItemToReturn bomItem)
            {
                foreach (BomItemToReturn bomItemOnView in bomItemCollection) bomItemOnView.IsSelected = false;
                BomItemToReturn bomFromView = bomItemCollection.FirstOrDefault(x => x.ItemId == bomItem.ItemId);
                if (bomFromView is not null)
                {
                    bomFromView.IsSelected = true;
                    SelectedBomItem = bomFromView;
                    BomSiteCollection.Source = _inventoryService.GetDeliveryWithQtyToReturnByBomIdAndSerialNumberId(bomFromView.BomItemId, NumberSerial.IdNumber);
                    foreach (DeliveryToReturn item in BomSiteCollection.Source as IEnumerable<DeliveryToReturn> ?? new List<DeliveryToReturn>())
                    {
                        // Each delivery's quantity is reduced by what is already pending for its
                        // position, so the list shows the stock still free to move.
                        item.QtyCollected -= ItemsToDocument.Where(x => x.DocumentPosId == item.DocumentPosId).Sum(x => x.Qty);
                    }
                    // If no delivery matches SourceSiteId, SetSelectBomSite gets null and
                    // SelectedDocument keeps its earlier value.
                    DeliveryToReturn deliveryDoc = (BomSiteCollection.Source as IEnumerable<DeliveryToReturn>).FirstOrDefault(x => x.Id == bomFromView.SourceSiteId);
                    SetSelectBomSite(deliveryDoc);
                }
            }
        }
        /// <summary>
        /// A delivery is matched by both Id and DocumentPosId, and it becomes the only selected
        /// entry.
        /// </summary>
        private void SetSelectBomSite(object arg)
        {
            if (arg is not null
                && BomSiteCollection.Source is IEnumerable<DeliveryToReturn> bomSiteCollection
                && arg is DeliveryToReturn bomSite)
            {
                foreach (DeliveryToReturn bomSiteOnView in bomSiteCollection) bomSiteOnView.IsSelected = false;
                DeliveryToReturn deliveryDocFromView = bomSiteCollection.FirstOrDefault(x => x.Id == bomSite.Id && x.DocumentPosId == bomSite.DocumentPosId);
                if (deliveryDocFromView is not null)
                {
                    deliveryDocFromView.IsSelected = true;
                    SelectedDocument = deliveryDocFromView;
                }
            }
        }

        /// <summary>
        /// The result is cut to whole pixels by the int cast; for example 700 wide with 3 columns
        /// gives (700 - 100 - 20) / 3 = 193.
        /// </summary>
        private double CalcWidth(double width, int columnCount) => (int)((width - 100 - ((columnCount - 1) * 10)) / columnCount); // 100 -> scrollbar, 10 -> odstępy między kolumnami
        /// <summary>
        /// The result is cut to whole pixels; for example a height of 400 with 4 rows gives 100.
        /// </summary>
        private double CalcHeight(double height, int rowCount) => (int)(height / rowCount);
        /// <summary>
        /// Case-insensitive match on item code or name; for example the search "bolt" accepts code
        /// "BOLT-10". Items with neither name nor code are hidden while a search is active.
        /// </summary>
        private void BomItemFilter(object sender, FilterEventArgs e)
        {
            if (AreaSearch != 0) return;

            if (string.IsNullOrEmpty(ChangeTextSearch))
            {
                e.Accepted = true;
                return;
            }

            if (e.Item is not BomItemToReturn item)
            {
                e.Accepted = true;
                return;
            }

            if (string.IsNullOrEmpty(item.ItemName) && string.IsNullOrEmpty(item.ItemCode))
            {
                e.Accepted = false;
                return;
            }

            if (!string.IsNullOrEmpty(item.ItemName) && !string.IsNullOrEmpty(item.ItemCode) &&
                (item.ItemCode.ToUpper().Contains(ChangeTextSearch.ToUpper()) ||
                item.ItemName.ToUpper().Contains(ChangeTextSearch.ToUpper())))
            {
                e.Accepted = true;
                return;
            }

            if ((string.IsNullOrEmpty(item.ItemName) && item.ItemCode.ToUpper().Contains(ChangeTextSearch.ToUpper())) ||
                (string.IsNullOrEmpty(item.ItemCode) && item.ItemName.ToUpper().Contains(ChangeTextSearch.ToUpper())))
            {
                e.Accepted = true;
                return;
            }

            e.Accepted = false;
        }
        /// <summary>
        /// Only DocumentCode is searched, case-insensitively. Deliveries without a code are hidden
        /// while a search is active.
        /// </summary>
        private void BomSiteFilter(object sender, FilterEventArgs e)
        {
            if (AreaSearch != 1) return;

            if (string.IsNullOrEmpty(ChangeTextSearch))
            {
                e.Accepted = true;
                return;
            }

            if (e.Item is not DeliveryToReturn item)
            {
                e.Accepted = true;
                return;
            }

            if (!string.IsNullOrEmpty(item.DocumentCode) &&
                (item.DocumentCode.ToUpper().Contains(ChangeTextSearch.ToUpper()))
                )
            {
                e.Accepted = true;
                return;
            }

            e.Accepted = false;
        }

        #endregion

    }
}
