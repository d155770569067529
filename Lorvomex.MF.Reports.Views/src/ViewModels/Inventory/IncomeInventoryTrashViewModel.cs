/*
 * Runs a screen for accepting waste ("trash") from the selected production order into stock. The
 * order service supplies the order's trash lines, the BOM service supplies each line's accepted
 * total, and the user picks a line through a selection view and types a quantity. Creating a
 * document checks permission, selection and quantity, re-reads the accepted total to warn about
 * changes, and asks for confirmation. It then runs the BOM service off the UI thread and refreshes
 * everything. SelectedTrash, Trashes and the parsed quantity field are the state shared by all
 * these steps.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Sage.PL.Reports.Keyboard.Interfaces;
using Lorvomex.MF.Reports.Common;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Interface.IDialogBox;
using Lorvomex.MF.Reports.Interface.ILocator;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Interface.IViewModel;
using Lorvomex.MF.Reports.Models;
using Lorvomex.MF.Reports.Models.DialogBox;
using Lorvomex.MF.Reports.Models.Trash;
using Lorvomex.MF.Reports.Models.Utils;
using Lorvomex.MF.Reports.Views.Views.Inventory;

namespace Lorvomex.MF.Reports.Views.ViewModels.Inventory;

public class IncomeInventoryTrashViewModel : ObservableObject
{
    private readonly IUserRepository _userRepository;
    private readonly IOrderService _orderService;
    private readonly IDialogService _dialogService;
    private readonly IViewsLocator _views;
    private readonly INavigationService _navigationService;
    private readonly IBomService _bomService;
    private readonly IInventoryService _inventoryService;
    private readonly ISettingsService _settingsService;

    public IncomeInventoryTrashView View;

    /// <summary>
    /// Stores the services and builds the four commands. The three hook delegates start as null, so
    /// nothing runs until outside code assigns them.
    /// </summary>
    public IncomeInventoryTrashViewModel(IOrderRepository orderRepository,
        ILanguageManager languageManager,
        INumericKeyboardServices numericKeyboardServices,
        IUserRepository userRepository,
        IOrderService orderService,
        IDialogService dialogService,
        IViewsLocator views,
        INavigationService navigationService,
        IBomService bomService,
        IInventoryService inventoryService,
        ISettingsService settingsService)
    {
        OrderRepository = orderRepository;
        LanguageManager = languageManager;
        NumericKeyboardServices = numericKeyboardServices;

        _userRepository = userRepository;
        _orderService = orderService;
        _dialogService = dialogService;
        _views = views;
        _navigationService = navigationService;
        _bomService = bomService;
        _inventoryService = inventoryService;
        _settingsService = settingsService;

        // Loading and unloading are synchronous, while document creation and trash selection are
        // async commands so the UI can await the service and navigation calls.
        LoadedCommand = new RelayCommand(Loaded);
        UnloadedCommand = new RelayCommand(Unloaded);
        MakeInventoryDocCommand = new AsyncRelayCommand(MakeIncomeInventoryDocument);
        SelectionViewCommand = new AsyncRelayCommand(ChangeTrash);

        AfterCreateDocument = null;
        BeforeLoaded = null;
        AfterLoaded = null;
    }

    public IOrderRepository OrderRepository { get; }
    public ILanguageManager LanguageManager { get; }
    public INumericKeyboardServices NumericKeyboardServices { get; }

    public ICommand LoadedCommand { get; set; }
    public ICommand UnloadedCommand { get; set; }
    public ICommand SelectionViewCommand { get; set; }
    public ICommand MakeInventoryDocCommand { get; set; }

    /// <summary>
    /// Optional hooks. BeforeLoaded and AfterLoaded receive this view model, and
    /// AfterCreateDocument receives the document info returned by a successful creation.
    /// </summary>
    public TrashViewDelegate AfterCreateDocument { get; set; }
    public TrashViewDelegate BeforeLoaded { get; set; }
    public TrashViewDelegate AfterLoaded { get; set; }

    /// <summary>
    /// Resets the screen on each load. If the current selection already belongs to the selected
    /// order, the selection is kept, and the method returns before reloading the list and before
    /// AfterLoaded runs. Otherwise the code and selection are cleared and the list is reloaded. Any
    /// exception is shown to the user together with its details, and the list is set to null.
    /// </summary>
    private void Loaded()
    {
        try
        {
            BeforeLoaded?.Invoke(this);
            InfoAboutBuforVisibiliy = Visibility.Collapsed;
            // The notice about buffering is shown only when the settings service allows buffered
            // documents for this setting key.
            var initial = _settingsService.CanDocBuffor(Defs.SETTINGS_MANUFACTURE_INCOMETOBUFOR);
            if (initial)
            {
                InfoAboutBuforVisibiliy = Visibility.Visible;
            }

            ProgressBarVisibility = Visibility.Collapsed;
            IncomeQuantityUoM = "";
            IncomeQuantitySelected = string.Empty;

            // For example, returning to the screen for the same order keeps the chosen line and
            // restores its unit of measure. Only the typed quantity is cleared.
            if (SelectedTrash != null && SelectedTrash.OrderId == OrderRepository.SelectedOrder.ID)
            {
                IncomeQuantityUoM = SelectedTrash.ItemUoM;
                IncomeQuantitySelected = string.Empty;
                return;
            }

            InventoryCode = null;
            SelectedTrash = null;
            LoadTrashes();

            AfterLoaded?.Invoke(this);
        }
        catch (Exception e)
        {
            _dialogService.ShowMessage($"{LanguageManager.CommonManager.ThereWasAProblemInPickingUpTheWaste}\n{e}");
            Trashes = null;
        }
    }

    /// <summary>
    /// Closes the on-screen numeric keyboard only if it is still open, so it does not outlive the
    /// view.
    /// </summary>
    private void Unloaded()
    {
        if (NumericKeyboardServices.IsNumericKeyboardOpen) NumericKeyboardServices.Close();
    }

    /// <summary>
    /// Creates an income document for the selected trash line and the typed quantity. The steps
    /// stop early on missing permission, no selection, a quantity of zero or less, or a No answer
    /// to either dialog.
    /// </summary>
    private async Task MakeIncomeInventoryDocument()
    {
        // Cleared first, so an aborted or failed run leaves no document info from an earlier run.
        LastDocumentInfo = [];

        if (!_userRepository.IsPermitted<bool>(c => c.InventoryTrash, true)) return;

        if (SelectedTrash == null)
        {
            _dialogService.ShowMessage($"{LanguageManager.CommonManager.NoWasteWasSelectedForAcceptance}");
            return;
        }

        // An unparsable entry is stored as 0, so it is rejected here together with zero and
        // negative input.
        if (_incomeQuantity <= 0M)
        {
            _dialogService.ShowMessage($"{LanguageManager.CommonManager.TheAcceptableQuantityMustBeGreaterThanZero}");
            return;
        }

        var param = new MakeInventoryDocumentParam(StockDocKind.PZM, _incomeQuantity)
        {
            IsTrashIncome = true,
            TrashItem = SelectedTrash
        };

        // The accepted total is read again from the documents. If it differs from the value shown,
        // for example 3 before and 5 now, the user confirms with both numbers before continuing.
        var oldQuantity = TrashIncomeQuantity;
        GetSelectedTrashDetails();
        var newQuantity = TrashIncomeQuantity;
        if (oldQuantity != newQuantity)
        {
            var diagParams = new DialogParams
            {
                DialogButtons = DialogButtons.YesNo,
                Text = $"Ilość przyjętego odpadu uległa zmienia z {oldQuantity} na {newQuantity}, czy chcesz kontunować?"
            };
            if (_dialogService.ShowDialog(diagParams) == DialogResult.No) return;
        }

        var diagParams2 = new DialogParams { DialogButtons = DialogButtons.YesNo, Text = LanguageManager.CommonManager.WantToCreateDocument };
        if (_dialogService.ShowDialog(diagParams2) == DialogResult.No) return;

        ProgressBarText = $"{LanguageManager.CommonManager.TheDocumentIsBeingIssued}";
        ProgressBarVisibility = Visibility.Visible;

        // While the service call runs, the shell's navigation buttons and logout are disabled so
        // the user cannot leave the screen. They are enabled again once the awaited call returns.
        var shell = Ioc.Default.GetRequiredService<IShellViewModel>();
        shell.NaviagtionButtonsEnabled = false;
        shell.IsLogoutEnabled = false;

        // Task.Run moves the document creation onto the thread pool, so the progress bar stays
        // responsive. Item1 carries the success flag and the message, and Item2 carries the
        // document info.
        var result = await Task.Run(() => _bomService.MakeInventoryDocument(param));

        shell.NaviagtionButtonsEnabled = true;
        shell.IsLogoutEnabled = true;

        ProgressBarVisibility = Visibility.Collapsed;
        _dialogService.ShowMessage(result.Item1.MessageToUser);

        // Only a successful result replaces LastDocumentInfo and fires the AfterCreateDocument
        // hook.
        if (result.Item1.IsSuccess)
        {
            LastDocumentInfo = result.Item2;
            AfterCreateDocument?.Invoke(LastDocumentInfo);
        }

        // The produced quantity, accepted total and the list's lines are refreshed whether the
        // document succeeded or not, so the screen reflects what the service actually recorded.
        _orderService.SetQtyProduced(OrderRepository.SelectedOrder);
        GetSelectedTrashDetails();
        LoadTrashes();

        // Clearing the text also resets the parsed quantity to 0, so the same amount cannot be
        // resubmitted without typing it again.
        IncomeQuantitySelected = string.Empty;
    }

    /// <summary>
    /// Reloads the order's trash lines and shows them in the shared selection view, with the
    /// current line marked. A returned Trash becomes the selection and its details are fetched.
    /// Cancelling, or any other result, keeps the previous selection. Either way the view navigates
    /// back to this trash screen.
    /// </summary>
    private async Task ChangeTrash()
    {
        try
        {
            LoadTrashes();
            if (Trashes == null)
            {
                _dialogService.ShowMessage($"{LanguageManager.CommonManager.NoWasteFound}");
                return;
            }
            if (Trashes.Count == 0)
            {
                _dialogService.ShowMessage($"{LanguageManager.CommonManager.TheOrderHasNoDefinedWaste}");
                return;
            }

            var trashItems = new List<SelectionItem>();
            foreach (var orderTrash in Trashes)
            {
                // G29 drops trailing zeros, so a quantity stored as 5.500 is shown as 5.5.
                var item = new SelectionItem($"{LanguageManager.CommonManager.Code}: {orderTrash.ItemCode}\n{LanguageManager.CommonManager.Name}: {orderTrash.ItemName}\n{LanguageManager.CommonManager.PlannedQuantityToProduce}: {orderTrash.QTYPlanned:G29}\n{LanguageManager.CommonManager.QuantityAccepted}: {orderTrash.IncomeQuantity:G29}",
                    orderTrash, SelectedTrash != null && orderTrash.Id == SelectedTrash.Id);
                trashItems.Add(item);
            }

            var param = new SelectionParam(_ => _views.InventoryTrash)
            {
                ItemSource = trashItems
            };
            if (await _navigationService.ShowSelectionView<Trash>(param, true, true) is Trash selectedTrash)
            {
                SelectedTrash = selectedTrash;
                GetSelectedTrashDetails();
            }

            _navigationService.SetViewCommand.Execute(_views.InventoryTrash);
        }
        catch (Exception)
        {
            _dialogService.ShowMessage($"{LanguageManager.CommonManager.ThereWasAProblemInPickingUpTheWaste}");
        }
    }

    /// <summary>
    /// Fills the destination site's ERP code and the accepted total for SelectedTrash. The total is
    /// the sum of QTY over that line's trash documents, with nulls skipped: 2.5, null and 1 give
    /// 3.5. A failure shows a message and leaves the earlier values in place.
    /// </summary>
    private void GetSelectedTrashDetails()
    {
        try
        {
            var trashDocs = _bomService.GetTrashDocuments(SelectedTrash);
            InventoryCode = _inventoryService.GetErpSiteCodeById(SelectedTrash.DestSiteId);
            TrashIncomeQuantity = trashDocs.Sum(d => d.QTY) ?? 0M;
        }
        catch (Exception)
        {
            _dialogService.ShowMessage($"{LanguageManager.CommonManager.ThereWasAProblemGettingTheDetailsOfTheSelectedWaste}");
        }
    }

    /// <summary>
    /// Replaces Trashes with the selected order's trash lines. An empty result shows a message and
    /// sets the list to null. When there is exactly one line, it is selected automatically and its
    /// details are fetched.
    /// </summary>
    private void LoadTrashes()
    {
        Trashes = _orderService.GetOrderTrashes(OrderRepository.SelectedOrder.ID).ToList();
        if (Trashes == null)
        {
            _dialogService.ShowMessage($"{LanguageManager.CommonManager.NoWasteFound}");
            Trashes = null;
        }
        else if (Trashes.Count == 0)
        {
            _dialogService.ShowMessage($"{LanguageManager.CommonManager.TheOrderHasNoDefinedWaste}");
            Trashes = null;
        }
        else if (Trashes.Count == 1)
        {
            SelectedTrash = Trashes.First();
            GetSelectedTrashDetails();
        }
        if (Trashes != null)
        {
            // Each line's accepted total is filled in for the list and the selection list by
            // summing the order's trash documents whose TrashLine matches the item Id. A null
            // QTY counts as zero.
            var trashDocs = _bomService.GetTrashDocuments(OrderRepository.SelectedOrder.ID);
            if (trashDocs != null && trashDocs.Count > 0)
            {
                foreach (var trash in Trashes)
                {
                    trash.IncomeQuantity = trashDocs.Where(d => d.TrashLine == trash.Id).Sum(d => d.QTY ?? 0M);
                }
            }
        }
    }

    #region Properties

    /// <summary>
    /// Setting a line also copies its unit of measure for display. Setting null leaves the previous
    /// unit shown.
    /// </summary>
    public Trash SelectedTrash
    {
        get => _selectedTrash;
        set
        {
            _selectedTrash = value;
            if (value != null)
            {
                IncomeQuantityUoM = SelectedTrash.ItemUoM;
            }
            OnPropertyChanged(nameof(SelectedTrash));
        }
    }
    private Trash _selectedTrash;

    public List<Trash> Trashes
    {
        get => _trashes;
        set
        {
            _trashes = value;
            OnPropertyChanged(nameof(Trashes));
        }
    }
    private List<Trash> _trashes;

    /// <summary>
    /// Accepted total for the selected line, as last computed in GetSelectedTrashDetails.
    /// MakeIncomeInventoryDocument compares this value before and after a re-read.
    /// </summary>
    public decimal TrashIncomeQuantity
    {
        get => _trashIncomeQuantity;
        set
        {
            _trashIncomeQuantity = value;
            OnPropertyChanged(nameof(TrashIncomeQuantity));
        }
    }
    private decimal _trashIncomeQuantity;

    public string InventoryCode
    {
        get => _inventoryCode;
        set
        {
            _inventoryCode = value;
            OnPropertyChanged(nameof(InventoryCode));
        }
    }
    private string _inventoryCode;

    public Visibility ProgressBarVisibility
    {
        get => _progressBarVisibility;
        set
        {
            _progressBarVisibility = value;
            OnPropertyChanged(nameof(ProgressBarVisibility));
        }
    }
    private Visibility _progressBarVisibility;

    public string ProgressBarText
    {
        get => _progressBarText;
        set
        {
            _progressBarText = value;
            OnPropertyChanged(nameof(ProgressBarText));
        }
    }
    private string _progressBarText;

    public Visibility InfoAboutBuforVisibiliy
    {
        get => _infoAboutBuforVisibiliy;
        set
        {
            _infoAboutBuforVisibiliy = value;
            OnPropertyChanged(nameof(InfoAboutBuforVisibiliy));
        }
    }
    private Visibility _infoAboutBuforVisibiliy;

    /// <summary>
    /// Numeric value of IncomeQuantitySelected. It is written only by that setter and is 0 whenever
    /// the text does not parse.
    /// </summary>
    private decimal _incomeQuantity;
    public string IncomeQuantityUoM
    {
        get => _incomeQuantityUoM;
        set
        {
            _incomeQuantityUoM = value;
            OnPropertyChanged(nameof(IncomeQuantityUoM));
        }
    }
    private string _incomeQuantityUoM;
    public string IncomeQuantitySelected
    {
        get => _incomeQuantitySelected;
        set
        {
            // Whitespace is removed and dots become commas, so "1 234.5" becomes "1234,5" and
            // parses as 1234.5 whatever the culture.
            value = Regex.Replace(value, @"\s+", "");
            value = value.Replace('.', ',');
            _incomeQuantitySelected = value;

            // Commas are turned back into dots only for parsing, while the displayed text keeps
            // commas. For example, "12,50" parses as 12.5, while "1.234.5" becomes "1,234,5" and
            // fails to parse, so it gives 0.
            if (decimal.TryParse(_incomeQuantitySelected.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal incomeQuantity))
            {
                _incomeQuantity = incomeQuantity;
            }
            else
            {
                _incomeQuantity = 0M;
            }

            OnPropertyChanged(nameof(IncomeQuantitySelected));
        }
    }
    private string _incomeQuantitySelected;

    /// <summary>
    /// Document info from the last successful creation. It is reset to an empty list at the start
    /// of every attempt.
    /// </summary>
    public List<object> LastDocumentInfo { get; set; }

    #endregion
}
