/*
 * Drives a screen for correcting an earlier receipt of one serial or part number on the selected
 * order. On load it fetches the order, the documents that can be corrected for that number and
 * fresh data for the number, and returns them as a tuple with a success flag and a message.
 * SetConfigurationView then fills the document list, preselects the first entry, focuses the
 * quantity box and opens the numeric keyboard. MakeInventoryDoc checks the entered quantity
 * against the selected line, builds a correction document, passes it through optional hooks around
 * creation, and rebuilds the screen by calling Unloaded and then Loaded. NumberSerial must be set
 * by the previous screen, and View must be assigned, before Loaded runs.
 */
using Lorvomex.MF.Reports.Common;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Interface.IDialogBox;
using Lorvomex.MF.Reports.Interface.ILocator;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.IViewModel;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Models.Order;
using Lorvomex.MF.Reports.Models.Document;
using Lorvomex.MF.Reports.Views.Views.InventoryDCOD;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Sage.PL.Reports.Keyboard.Interfaces;

namespace Lorvomex.MF.Reports.Views.ViewModels.InventoryDCOD
{
    /// <summary>
    /// Invoked with the fully built correction document just before the settings flag is read and
    /// the document service is called.
    /// </summary>
    public delegate void IncomeCorrectionInventoryDCODBeforeCreateDocumentDelegate(DocumentIncomeCorrection document);

    /// <summary>
    /// Invoked only after a successful creation, with the id returned by the document service.
    /// </summary>
    public delegate void IncomeCorrectionInventoryDCODAfterCreateDocumentDelegate(int? idDocument);

    public class IncomeCorrectionInventoryViewModel : ObservableObject
    {
        private readonly IOrderRepository _orderRepository;
        private readonly INumericKeyboardServices _numericKeyboardServices;
        private readonly IOrderBomServices _orderBomServices;
        private readonly IDialogService _dialogService;
        private readonly IDocumentService _documentService;
        private readonly INavigationService _navigationService;
        private readonly ISettingsService _settingsService;

        /// <summary>
        /// Supplies the progress bar text when the screen is configured.
        /// </summary>
        public ILanguageManager LanguageManager { get; }

        /// <summary>
        /// Assigned from outside the view model; used for sizing the right-hand list and for
        /// focusing the quantity box, so it must be set before any load or selection.
        /// </summary>
        public IncomeCorrectionInventoryView View;

        public ICommand LoadedCommand { get; set; }
        public ICommand UnloadedCommand { get; set; }
        public ICommand MakeInventoryDocCommand { get; set; }
        public ICommand SelectDocumentCommand { get; set; }
        public ICommand ShowKeyboardCommand { get; set; }
        /// <summary>
        /// Both hooks start as null and are called with the null-conditional operator, so leaving
        /// either unset simply skips that step.
        /// </summary>
        public IncomeCorrectionInventoryDCODBeforeCreateDocumentDelegate BeforeCreateDocumentDelegate { get; set; }
        public IncomeCorrectionInventoryDCODAfterCreateDocumentDelegate AfterCreateDocumentDelegate { get; set; }
        /// <summary>
        /// Resolved from the container on every configuration; it is used to set the navigation
        /// title, which Unloaded clears again.
        /// </summary>
        public IShellViewModel Shell { get; set; }

        private CollectionViewSource _documentCollection { get; set; }
        public CollectionViewSource DocumentCollection { get => _documentCollection; set { _documentCollection = value; OnPropertyChanged(nameof(DocumentCollection)); } }
        /// <summary>
        /// Set by the serial choice screen before navigation; on a successful load it is replaced
        /// with the fresh record from the service.
        /// </summary>
        public NumberSerial NumberSerial { get => _numberSerial; set { _numberSerial = value; OnPropertyChanged(nameof(NumberSerial)); } }
        public bool ProgressBarVisibility { get => _progressBarVisibility; set { _progressBarVisibility = value; OnPropertyChanged(nameof(ProgressBarVisibility)); } }
        public string ProgressBarText { get => _progressBarText; set { _progressBarText = value; OnPropertyChanged(nameof(ProgressBarText)); } }
        public double WidthItemInRightList { get => _widthItemInRightList; set { _widthItemInRightList = value; OnPropertyChanged(nameof(WidthItemInRightList)); } }
        public double HeightItemInRightList { get => _heightItemInRightList; set { _heightItemInRightList = value; OnPropertyChanged(nameof(HeightItemInRightList)); } }
        public bool IsEnabledView { get => _isEnabledView; set { _isEnabledView = value; OnPropertyChanged(nameof(IsEnabledView)); } }
        /// <summary>
        /// Raw text from the quantity box; it is parsed only when a document is created and cleared
        /// on every successful load.
        /// </summary>
        public string QuantityAfterCorrection { get => _quantityAfterCorrection; set { _quantityAfterCorrection = value; OnPropertyChanged(nameof(QuantityAfterCorrection)); } }
        public string IncomeUoM { get => _incomeUoM; set { _incomeUoM = value; OnPropertyChanged(nameof(IncomeUoM)); } }
        public OrderDCOD SelectedOrder { get => _selectedOrder; set { _selectedOrder = value; OnPropertyChanged(nameof(SelectedOrder)); } }
        /// <summary>
        /// The document line chosen in the list; it supplies the upper limit for the new quantity
        /// and every field copied into the correction.
        /// </summary>
        public DocumentInventory SelectedDocumentInventory { get => _selectedDocumentInventory; set { _selectedDocumentInventory = value; OnPropertyChanged(nameof(SelectedDocumentInventory)); } }

        private NumberSerial _numberSerial;

        private bool _progressBarVisibility;
        private string _progressBarText;

        private double _widthItemInRightList;
        private double _heightItemInRightList;
        private bool _isEnabledView;
        private string _quantityAfterCorrection;
        private string _incomeUoM;
        private OrderDCOD _selectedOrder;
        private DocumentInventory _selectedDocumentInventory;

        public IncomeCorrectionInventoryViewModel(IOrderRepository orderRepository,
            ILanguageManager languageManager,
            INumericKeyboardServices numericKeyboardServices,
            IOrderBomServices orderBomServices,
            IDialogService dialogService,
            IDocumentService documentService,
            INavigationService navigationService,
            ISettingsService settingsService)
        {
            _orderRepository = orderRepository;
            LanguageManager = languageManager;
            _numericKeyboardServices = numericKeyboardServices;
            _orderBomServices = orderBomServices;
            _dialogService = dialogService;
            _documentService = documentService;
            _navigationService = navigationService;

            LoadedCommand = new RelayCommand(Loaded);
            UnloadedCommand = new RelayCommand(Unloaded);
            MakeInventoryDocCommand = new RelayCommand(MakeInventoryDoc);
            SelectDocumentCommand = new RelayCommand<object>(SelectDocument);
            ShowKeyboardCommand = new RelayCommand<object>(ShowKeyboard);

            _settingsService = settingsService;
            BeforeCreateDocumentDelegate = null;
            AfterCreateDocumentDelegate = null;
        }

        private void Loaded()
        {
            // The back action returns to the serial choice screen, which still holds its own mode
            // flag.
            _navigationService.ReturnCommand = new RelayCommand(() => { _navigationService.SetViewCommand.Execute("IncomeChoiceSnView"); });

            SetConfigurationView(SetDataFromApi());
        }

        private void Unloaded()
        {
            // Clears the selection, the list, the keyboard and the title; MakeInventoryDoc also
            // calls this before Loaded to reset the screen after a correction.
            SelectedOrder = null;
            SelectedDocumentInventory = null;
            DocumentCollection = new CollectionViewSource();

            if (_numericKeyboardServices.IsNumericKeyboardOpen) _numericKeyboardServices.Close();

            if (Shell is not null) Shell.NavigationService.Title = string.Empty;
        }

        private void MakeInventoryDoc()
        {
            // The new quantity must be between zero and the currently received quantity, excluding
            // that quantity itself. A comma is turned into a dot and the text read as invariant,
            // so either mark is the decimal separator. For example, with 10 received, "7.5" is
            // accepted and "10" is rejected.
            if (!(SelectedDocumentInventory is null) && !string.IsNullOrEmpty(QuantityAfterCorrection) && decimal.TryParse(QuantityAfterCorrection.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal qty) && qty >= decimal.Zero && qty < SelectedDocumentInventory.QtyAfterCorrection)
            {
                // Qty carries the line's current quantity and QtyToCorrection the newly entered
                // one; the order number is looked up again and stays null if that lookup returns
                // null.
                DocumentIncomeCorrection document = new DocumentIncomeCorrection()
                {
                    OrderId = SelectedDocumentInventory.ProductionOrderId,
                    OrderDocNumber = _orderBomServices.GetOrderInfo(SelectedDocumentInventory.ProductionOrderId)?.DocNumber,
                    IdItem = SelectedDocumentInventory.IdItem,
                    ItemCode = SelectedDocumentInventory.ItemCode,
                    ItemName = SelectedDocumentInventory.ItemName,
                    ItemUom = SelectedDocumentInventory.ItemUom,
                    IdSite = SelectedDocumentInventory.IdSite,
                    SiteCode = SelectedDocumentInventory.SiteCode,
                    SiteName = SelectedDocumentInventory.SiteName,
                    IdDocumentCorrection = SelectedDocumentInventory.IdDocument,
                    IdPosDocumentCorrection = SelectedDocumentInventory.IdPosDocument,
                    PosDocumentLp = SelectedDocumentInventory.PosDocumentLp,
                    Qty = SelectedDocumentInventory.QtyAfterCorrection,
                    QtyToCorrection = qty
                };

                BeforeCreateDocumentDelegate?.Invoke(document);

                // The setting read through CanDocBuffor is passed to the creation call as
                // canCreateAsBuffor; the service returns a success flag together with the new id.
                bool canCreateAsBuffor = _settingsService.CanDocBuffor(Defs.SETTINGS_MANUFACTURE_INCOMECORRECTIONTOBUFOR);
                (bool isCorrect, int idDocument) = _documentService.CreateIncomeCorrectionDocumentForSN(document, canCreateAsBuffor);

                if (isCorrect)
                {
                    AfterCreateDocumentDelegate?.Invoke(idDocument);
                    _dialogService.ShowMessage("Dokument został utworzony pomyślnie");
                    // Unloaded followed by Loaded re-fetches the documents for the current
                    // NumberSerial, so the list shows the corrected quantities and the input is
                    // cleared.
                    Unloaded();
                    Loaded();
                }
                else _dialogService.ShowMessage("Błąd podczas wystawiania dokumentu");
            }
            else _dialogService.ShowMessage("Ilość po korekcie musi być mniejsza od ilości korygowanej");
        }

        private void SelectDocument(object arg)
        {
            if (arg is DocumentInventory item)
            {
                // Every line is deselected first, so at most one line stays marked; a source that
                // is not a DocumentInventory sequence is treated as empty.
                foreach (DocumentInventory documentItem in DocumentCollection.Source as IEnumerable<DocumentInventory> ?? new List<DocumentInventory>()) documentItem.IsSelected = false;

                // The match is made by IdPosDocument rather than by reference; if no line matches,
                // the previous SelectedDocumentInventory is kept.
                DocumentInventory itemToChange = (DocumentCollection.Source as IEnumerable<DocumentInventory>)?.FirstOrDefault(x => x.IdPosDocument == item.IdPosDocument);
                if (itemToChange is not null)
                {
                    itemToChange.IsSelected = true;
                    SelectedDocumentInventory = itemToChange;
                }
                View.TB_IncomeQuantity.Focus();
                // The keyboard is opened only when it is closed, so repeated selections do not
                // reopen it.
                if(!_numericKeyboardServices.IsNumericKeyboardOpen) _numericKeyboardServices.Show(null);
            }
        }

        private void ShowKeyboard(object arg)
        {
            _numericKeyboardServices.Show(arg);
        }

        /// <summary>
        /// The steps run in order because the document query needs the order's Id and IdItem. Each
        /// null result throws with its own message, and any exception, including one raised when
        /// NumberSerial is null, becomes a failure tuple carrying that message for
        /// SetConfigurationView to show.
        /// </summary>
        private Tuple<bool, string, OrderDCOD, IEnumerable<DocumentInventory>, NumberSerial> SetDataFromApi()
        {
            try
            {
                OrderDCOD order = _orderBomServices.GetOrderInfo(_orderRepository.SelectedOrder.ID) ?? throw new Exception("Błąd ładowania zlecenia");

                IEnumerable<DocumentInventory> documents = _documentService.GetDocumentsToCorrectionByNumber(order.Id, order.IdItem, this.NumberSerial.IdNumber) ?? throw new Exception("Błąd ładowania dokumentów do korekty");

                NumberSerial numberSerial = _orderBomServices.GetInfoNumberSerial(NumberSerial.IdNumber) ?? throw new Exception($"Błąd ładowania numeru {NumberSerial.Number} ");

                return new Tuple<bool, string, OrderDCOD, IEnumerable<DocumentInventory>, NumberSerial>(true, "Dane załdowane poprawnie", order, documents, numberSerial);
            }
            catch (Exception e)
            {
                return new Tuple<bool, string, OrderDCOD, IEnumerable<DocumentInventory>, NumberSerial>(false, e.Message, null, null, null);
            }        
        }

        private void SetConfigurationView(Tuple<bool, string, OrderDCOD, IEnumerable<DocumentInventory>, NumberSerial> data)
        {
            // With one column the width is the right grid width minus 100, truncated; for example,
            // 500 gives 400. The height is divided into four rows, so 398 + 2 gives 100.
            WidthItemInRightList = CalcWidth(View.GridItem_Right.ActualWidth, 1);
            HeightItemInRightList = CalcHeight(View.GridItem_Right.ActualHeight + 2, 4);

            Shell = Ioc.Default.GetRequiredService<IShellViewModel>();
            // Shows the SN prefix only when IsNumberSeries is true; false, or a null serial, gives
            // PN.
            string type = NumberSerial?.IsNumberSeries == true ? "SN" : "PN";
            if (Shell is not null) Shell.NavigationService.Title = $"{type}: {NumberSerial?.Number}";

            // A new empty source is set before branching, so a failed load leaves an empty list
            // rather than the previous documents.
            DocumentCollection = new CollectionViewSource();

            if (!data.Item1)
            {
                // The message is the one carried in the failure tuple, either from a null lookup
                // or from an unexpected exception.
                _dialogService.ShowMessage(data.Item2);
                IsEnabledView = false;
            }
            else
            {
                IsEnabledView = true;

                DocumentCollection.Source = new ObservableCollection<DocumentInventory>(data.Item4);

                ProgressBarVisibility = false;
                ProgressBarText = LanguageManager.CommonManager.TheDocumentIsBeingIssued ?? "";

                SelectedOrder = data.Item3;
                NumberSerial = data.Item5;

                // Preselects the first document; on an empty list FirstOrDefault yields null,
                // which SelectDocument ignores, so nothing is selected.
                SelectDocument((DocumentCollection.Source as IEnumerable<DocumentInventory>).FirstOrDefault());

                QuantityAfterCorrection = string.Empty;
                // The unit shown next to the input comes from the freshly loaded order, not from
                // the selected document line.
                IncomeUoM = SelectedOrder.Uom;

                View.TB_IncomeQuantity.Focus();

                _numericKeyboardServices.Show(null);
            }
        }

        private double CalcWidth(double width, int columnCount) => (int)((width - (100) - ((columnCount - 1) * 10)) / columnCount);
        /// <summary>
        /// Unlike the choice screen's version, the height is only divided by the row count and
        /// truncated, with no gaps subtracted.
        /// </summary>
        private double CalcHeight(double height, int rowCount) => (int)(height / rowCount);
    }
}
