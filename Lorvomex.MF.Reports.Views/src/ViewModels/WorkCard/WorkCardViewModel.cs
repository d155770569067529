/*
 * Drives the work card screen for one selected production order. On load it reloads the order with
 * its dependencies, re-selects the operation inside the fresh order, and collects comments and
 * machine job states. The read-only text properties are computed from the shared order, machine
 * and language repositories, so they are refreshed only by explicit property-change notifications.
 * The start command runs a chain of checks before asking the report service to start the
 * operation: order status, reporting permission, made quantity, issue documents, then predecessor
 * operations. Afterwards it either logs out or navigates to the started operation view. Other
 * commands change the due date through the order service, open the selection, BOM and history
 * screens, and show the comments dialog.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Lorvomex.MF.Reports.Common;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Entities;
using Lorvomex.MF.Reports.Interface.IDialogBox;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.ILocator;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Interface.IViewModel;
using Lorvomex.MF.Reports.Models;
using Lorvomex.MF.Reports.Models.AdditionalField;
using Lorvomex.MF.Reports.Models.DialogBox;
using Lorvomex.MF.Reports.Models.Machine;
using Lorvomex.MF.Reports.Views.Views.WorkCard;
using Lorvomex.MF.Reports.Models.Operation;
using Lorvomex.MF.Reports.Models.User;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Sage.PL.Reports.Keyboard.Interfaces;

namespace Lorvomex.MF.Reports.Views.ViewModels.WorkCard;

public class WorkCardViewModel : ObservableObject
{
    private readonly IDialogService _dialogService;

    private readonly IJobService _jobService;
    private readonly IReportServices _reportServices;
    private readonly IBarCodesService _barCodesService;
    private readonly IBomService _bomService;
    private readonly ISettingsService _settingsService;
    private readonly IOrderService _orderService;
    public WorkCardView? View;

    /// <summary>
    /// Comment text last built by GetComments; Loaded, CheckOperationState and ShowComments
    /// overwrite it, and only ShowComments displays it.
    /// </summary>
    private string _commentsMessage = string.Empty;

    /// <summary>
    /// Stores the injected services and binds each command to its handler; nothing is loaded here,
    /// because the order is read from the repositories in Loaded.
    /// </summary>
    public WorkCardViewModel(IKeyboardServices keyboardServices, IOrderRepository orderRepository, INumericKeyboardServices numericKeyboardServices, IUserRepository userRepository, IReportServices reportServices, INavigationService navigationService, IDialogService dialogService, IMachineCenterRepository machineCenterRepository, IJobService jobService, IBarCodesService barCodesService, IBomService bomService, ISettingsService settingsService, ILanguageManager languageManager, IOrderService orderService)
    {
        _reportServices = reportServices;
        _barCodesService = barCodesService;
        _bomService = bomService;
        _settingsService = settingsService;
        _orderService = orderService;
        KeyboardServices = keyboardServices;
        OrderRepository = orderRepository;
        NumericKeyboardServices = numericKeyboardServices;
        UserRepository = userRepository;
        NavigationService = navigationService;
        MachineCenterRepository = machineCenterRepository;
        LanguageManager = languageManager;
        _dialogService = dialogService;
        _jobService = jobService;
        LoadedCommand = new RelayCommand(Loaded);
        UnloadedCommand = new RelayCommand(Unloaded);
        CheckOperationStateCommand = new RelayCommand(CheckOperationState);
        StartButtonCommand = new RelayCommand(StartButtonClicked);
        // The selection lives on the shared machine repository, so clearing it must be followed by
        // a notification for the computed machine text.
        ClearMachineCommand = new RelayCommand(() =>
        {
            MachineCenterRepository.SelectedMergedMachines = null;
            OnPropertyChanged("SelectedMachineText");
        });
        ShowCommentsCommand = new RelayCommand(ShowComments);
        GoToOperationHistoryCommand = new RelayCommand(GoToOperationHistory);
        GoToOperationSelectionCommand = new RelayCommand(GoToOperationSelection);
        GoToMachineSelectionCommand = new RelayCommand(GoToMachineSelection);
        GoToBomCommand = new RelayCommand(GoToBom);
        // Flips the due-date panel state; DueDateAccept flips it again after a date is accepted.
        DueToggleButtonCommand = new RelayCommand(() => DueButtonIsToggled = !DueButtonIsToggled);
        DueDateAcceptCommand = new RelayCommand<object>(DueDateAccept);
    }

    public ICommand LoadedCommand { get; set; }
    public ICommand UnloadedCommand { get; set; }
    public ICommand ClearMachineCommand { get; set; }
    public ICommand ShowCommentsCommand { get; set; }
    public ICommand DueToggleButtonCommand { get; set; }
    public ICommand DueDateAcceptCommand { get; set; }

    public ICommand GoToOperationHistoryCommand { get; set; }
    public ICommand GoToOperationSelectionCommand { get; set; }
    public ICommand GoToMachineSelectionCommand { get; set; }
    public ICommand CheckOperationStateCommand { get; set; }
    public ICommand GoToBomCommand { get; set; }
    public ICommand StartButtonCommand { get; set; }
    public IKeyboardServices KeyboardServices { get; }
    public IOrderRepository OrderRepository { get; }
    public INumericKeyboardServices NumericKeyboardServices { get; }
    public IUserRepository UserRepository { get; }
    public INavigationService NavigationService { get; }
    public IMachineCenterRepository MachineCenterRepository { get; }
    public ILanguageManager LanguageManager { get; }

    /// <summary>
    /// Builds up to three lines of localized text: the machine and/or machine center names, then an
    /// optional status line. For example, machine M1 in center C1 with state InProgress yields the
    /// Machine label with "M1", a newline, the MachineCenter label with "C1", a newline, then the
    /// Status label with the Started label.
    /// </summary>
    public string SelectedMachineText
    {
        get
        {
            if (MachineCenterRepository.SelectedMergedMachines != null)
            {
                string selectedMachineText;

                // The three branches cover machine plus center, center only, and machine only; in
                // the last branch Machine is dereferenced without a null check.
                if (MachineCenterRepository.SelectedMergedMachines.MachineCenter != null)
                {
                    if (MachineCenterRepository.SelectedMergedMachines?.Machine != null)
                    {
                        selectedMachineText = LanguageManager.CommonManager.Machine + ": " + MachineCenterRepository.SelectedMergedMachines?.Machine?.Name + " \n" +
                                              LanguageManager.CommonManager.MachineCenter + ": " + MachineCenterRepository.SelectedMergedMachines.MachineCenter?.Name;
                    }
                    else
                    {
                        selectedMachineText = LanguageManager.CommonManager.MachineCenter + ": " + MachineCenterRepository.SelectedMergedMachines.MachineCenter?.Name;
                    }
                }
                else
                {
                    selectedMachineText = LanguageManager.CommonManager.Machine + ": " + MachineCenterRepository.SelectedMergedMachines.Machine.Name;
                }

                // The status line is appended only when a state is set. StartedByOtherUser uses
                // its own full text without the "Status: " prefix. A state not listed in the
                // switch adds only the newline.
                if (MachineCenterRepository.SelectedMergedMachines.OperationState != null)
                {
                    selectedMachineText += "\n";
                    switch (MachineCenterRepository.SelectedMergedMachines.OperationState)
                    {
                        case OperationState.Starting:
                            selectedMachineText += LanguageManager.CommonManager.Status + ": " + LanguageManager.CommonManager.Planned;
                            break;
                        case OperationState.InProgress:
                            selectedMachineText += LanguageManager.CommonManager.Status + ": " + LanguageManager.CommonManager.Started;
                            break;
                        case OperationState.ScheduledForAnotherEmployee:
                            selectedMachineText += LanguageManager.CommonManager.Status + ": " + LanguageManager.CommonManager.ScheduledForAnotherEmployee;
                            break;
                        case OperationState.StartedByOtherUser:
                            selectedMachineText += LanguageManager.CommonManager.OperationStartedByOtherUserStatus;
                            break;
                        case OperationState.Discontinued:
                            selectedMachineText += LanguageManager.CommonManager.Status + ": " + LanguageManager.CommonManager.Stopped;
                            break;
                    }
                }

                return selectedMachineText;
            }

            // Shown when no machine or center is selected yet.
            return LanguageManager.CommonManager.SelectMachineCenter;
        }
    }

    /// <summary>
    /// Shows the order's due date as day-month-year separated by dashes, or the localized "lack"
    /// text when there is no order or no due date.
    /// </summary>
    public string DueDateText
    {
        get
        {
            return OrderRepository?.SelectedOrder?.DueDate != null
                ? LanguageManager.CommonManager.DueDate + ": " + OrderRepository.SelectedOrder.DueDate.Value.ToString("dd-MM-yyyy")
                : LanguageManager.CommonManager.Lack;
        }
    }

    /// <summary>
    /// Shows the operation name plus produced and planned quantities. The "0.#####" format keeps at
    /// most five decimals and drops trailing zeros: 12.50 becomes "12.5", 3 becomes "3", and
    /// 1.234567 becomes "1.23457".
    /// </summary>
    public string SelectedOperationText
    {
        get
        {
            if (OrderRepository.SelectedOperation != null)
            {
                return LanguageManager.CommonManager.Operation + ": " + OrderRepository.SelectedOperation.Operation.OperationName + "\n" +
                       LanguageManager.CommonManager.ProducedQuantity + ": " + string.Format("{0:0.#####}", OrderRepository.SelectedOperation.QTYProduced) + " / " + string.Format("{0:0.#####}", OrderRepository.SelectedOperation.QTYPlanned);
            }
            else
            {
                return LanguageManager.CommonManager.SetOperation;
            }
        }
    }

    private bool _dueButtonIsToggled;

    public bool DueButtonIsToggled
    {
        get => _dueButtonIsToggled;
        set
        {
            _dueButtonIsToggled = value;
            OnPropertyChanged("DueButtonIsToggled");
        }
    }

    /// <summary>
    /// Date bound to the due-date picker; Loaded seeds it from the order, or with today's date when
    /// the order has none.
    /// </summary>
    private DateTime _dueDate;

    public DateTime DueDate
    {
        get => _dueDate;
        set
        {
            _dueDate = value;
            OnPropertyChanged("DueDate");
        }
    }

    /// <summary>
    /// Drives the comments indicator; it is true only when GetComments produced a non-empty text.
    /// </summary>
    private bool _hasComments;

    public bool HasComments
    {
        get => _hasComments;
        set
        {
            _hasComments = value;
            OnPropertyChanged("HasComments");
        }
    }

    private void Loaded()
    {
        // On-screen keyboards opened by earlier screens are closed so they do not cover the work
        // card.
        if (KeyboardServices.IsKeyboardOpen)
            KeyboardServices.CloseKeyboard();
        if (NumericKeyboardServices.IsNumericKeyboardOpen)
            NumericKeyboardServices.Close();

        // Without a selected order nothing on this screen can be computed, so the user is told and
        // sent back to the previous view.
        if (OrderRepository.SelectedOrder == null)
        {
            _dialogService.ShowDialog(new DialogParams
            {
                DialogButtons = DialogButtons.ButtonBarButtonOk,
                YesButtonText = "Ok",
                Text = LanguageManager.CommonManager.OrderStateIncorrect ?? ""
            });
            NavigationService.ReturnCommand.Execute(null);
            return;
        }

        // The operation ID is captured before the reload, because the reload replaces the order
        // object that the operation belongs to.
        int? selectedOrderOperationId = OrderRepository.SelectedOperation?.ID ?? null;
        OrderRepository.SelectedOrder = _orderService.GetOrderWithAllDependencies(OrderRepository.SelectedOrder.ID);
        // The operation is looked up again in the reloaded order's operations, so that it points
        // into the fresh object graph. If that lookup fails, the ID captured before the reload is
        // used instead.
        OrderRepository.SelectedOperation = OrderRepository.SelectedOrder.OrderOperations.FirstOrDefault(x => x.ID == OrderRepository.SelectedOperation?.ID);
        if (OrderRepository.SelectedOperation == null)
        {
            OrderRepository.SelectedOperation = OrderRepository.SelectedOrder.OrderOperations.FirstOrDefault(x => x.ID == selectedOrderOperationId);
        }

        // A missing produced quantity is normalised to zero so later reads of it need no null
        // handling.
        OrderRepository.SelectedOrder.QtyProduced = OrderRepository.SelectedOrder.QtyProduced ?? 0;

        _commentsMessage = GetComments(out var hasComments);
        HasComments = hasComments;

        // Focus goes back to the barcode input so scanning works right after the screen appears.
        _barCodesService.SetFocus();

        DueDate = OrderRepository.SelectedOrder.DueDate == null ? DateTime.Today : OrderRepository.SelectedOrder.DueDate.Value;
        // The due-date panel always starts collapsed when the screen is shown.
        DueButtonIsToggled = false;

        // Job states are requested only for the single selected machine, and only when both a
        // machine and an operation are chosen. CheckOperationState passes the whole machine
        // collection instead.
        if (MachineCenterRepository.SelectedMergedMachines != null && OrderRepository.SelectedOperation != null)
        {
            _jobService.GetJobStatesOnMachinesInOperation(UserRepository.SelectedUser.ID, OrderRepository.SelectedOperation.ID, new List<MergedMachines>{ MachineCenterRepository.SelectedMergedMachines });
        }
        // The three text properties have no setters, so they must be notified here after the
        // repositories change.
        OnPropertyChanged("SelectedMachineText");
        OnPropertyChanged("SelectedOperationText");
        OnPropertyChanged("DueDateText");
    }

    private void Unloaded()
    {
    }

    /// <summary>
    /// FromWorkCard is set after the BOM view is requested, marking that the BOM screen was entered
    /// from here.
    /// </summary>
    private void GoToBom()
    {
        NavigationService.SetViewCommand.Execute("GetOrderBomView");
        NavigationService.FromWorkCard = true;
    }

    /// <summary>
    /// Guard: without an operation that has a non-blank name, the click does nothing.
    /// </summary>
    public void StartButtonClicked()
    {
        if (string.IsNullOrWhiteSpace(OrderRepository.SelectedOperation?.Operation?.OperationName))
            return;

        // The order is first taken from the operation itself, then reloaded by the operation's
        // order ID; -1 is passed when that ID is missing.
        OrderRepository.SelectedOrder = OrderRepository.SelectedOperation.Order;

        int? selectedOrderOperationId = OrderRepository.SelectedOperation?.ID ?? null;
        OrderRepository.SelectedOrder = _orderService.GetOrderWithAllDependencies(OrderRepository.SelectedOperation?.OrderId ?? -1);

        // The operation is re-picked from the reloaded order only when none is selected; otherwise
        // the existing operation object is kept.
        if (OrderRepository.SelectedOperation == null)
            OrderRepository.SelectedOperation = OrderRepository.SelectedOrder.OrderOperations.FirstOrDefault(x => x.ID == selectedOrderOperationId);

        // Item1 of the status tuple is the pass flag; a failed check returns the user to the
        // previous view without a message.
        if (_orderService.CheckOrderStatus(OrderRepository.SelectedOrder?.ID ?? -1).Item1 == false)
        {
            NavigationService.ReturnCommand.Execute(null);
            return;
        }

        // Permission lookup with false as the default, so a user without the OperationReporting
        // entry is refused.
        if (UserRepository.IsPermitted<bool>(permission => permission.OperationReporting, false) == false)
        {
            _dialogService.ShowMessage(LanguageManager.CommonManager.NoAuthorizationToReportAnOperation ?? "");
            return;
        }

        // The quantity check runs only when this production setting's value is "1" and the
        // good-or-bad quantity setting is on.
        ProductionSysSettings? productionSetting = _settingsService.GetProductionSetting(Defs.ParametersCompareGoodQuantityWithPlannedQuantity);

        if (productionSetting?.Value == "1" && _settingsService.GetSettingRequireGoodOrBadQuantity())
        {
            var qtyMaked = _reportServices.GetMakedQuantity(OrderRepository.SelectedOrder.ID, OrderRepository.SelectedOperation.ID);

            // The made quantity is compared with the order's planned quantity, not the
            // operation's. With 100 planned and 100 made, the start is refused.
            if (qtyMaked >= OrderRepository.SelectedOrder.QTYPlanned)
            {
                // This message is a fixed literal rather than a LanguageManager text.
                _dialogService.ShowMessage("Nie możesz rozpocząć operacji, operacja została w pełni wykonana.\nIlość dobra nie może być większa od ilości planowanej.");
                return;
            }
        }

        // When this setting's value is "1", the order must already have issue documents before any
        // operation can start.
        var stateIssueExistCheckToStartOperation = _settingsService.GetProductionSetting(Defs.ParametersCheckIssueExistBeforeOperationStart)?.Value;
        if (stateIssueExistCheckToStartOperation == "1")
        {
            if (!_bomService.AreIssueDocumentsExists(OrderRepository.SelectedOrder))
            {
                _dialogService.ShowMessage(LanguageManager.CommonManager.NoResourcesHaveBeenTaken ?? "");
                return;
            }
        }

        // Item1 says whether predecessors exist, and Item2 lists their operation IDs.
        Tuple<bool, List<int>> operationHasPrecedesor = _jobService.HasOperationPrecedesor(OrderRepository.SelectedOperation.ID);

        if (operationHasPrecedesor.Item1)
        {
            bool isOperationFinished = false;
            bool canStartWhenPreviousNotFinished = _settingsService.GetSettingCanStartNewOperationWhenPrecedesorIsNotFinished();

            // IDs not among this order's operations are skipped, as are finished ones. For each
            // unfinished predecessor, the setting decides between a Yes/No prompt, where No aborts
            // and Yes moves on, and a blocking message that always aborts.
            foreach (var precedesorOperationId in operationHasPrecedesor.Item2)
            {
                if (OrderRepository.SelectedOrder.OrderOperations.Any(c => c.ID == precedesorOperationId) == false)
                    continue;
                
                isOperationFinished = _jobService.IsOperationFinished(precedesorOperationId);

                if (isOperationFinished)
                {
                    continue;
                }

                try
                {
                    if (canStartWhenPreviousNotFinished)
                    {
                        var dialogResult = _dialogService.ShowDialog(new DialogParams
                        {
                            DialogButtons = DialogButtons.YesNo,
                            Text = LanguageManager.CommonManager.PreOperation + ": \n" +
                                   OrderRepository.SelectedOrder.OrderOperations.FirstOrDefault(c => c.ID == precedesorOperationId)?.Operation.OperationName + "\n" +
                                   LanguageManager.CommonManager.HasNotBeenCompleted + ".\n" +
                                   LanguageManager.CommonManager.DoYouWantToContinue
                        });
                        if (dialogResult == DialogResult.No)
                        {
                            return;
                        }

                        continue;
                    }
                    _dialogService.ShowDialog(new DialogParams
                    {
                        DialogButtons = DialogButtons.ButtonBarButtonOk,
                        YesButtonText = "Ok",
                        Text = LanguageManager.CommonManager.ToPerformTheSelectedOperationYouMustFirstPerformIt + ":\n" + OrderRepository.SelectedOrder.OrderOperations.FirstOrDefault(c => c.ID == precedesorOperationId)?.Operation.OperationName
                    });
                    return;
                }
                catch (Exception)
                {
                    return;
                }
            }
        }


        // A non-null result is the started job. With a null result the user stays on this screen
        // and nothing else happens.
        var result = _reportServices.TryStartOperation();

        if (result != null)
        {
            UserRepository.SelectedUser.StartedJob = result;

            // With automatic logout enabled, the shell's logout command runs instead of navigating
            // to the started operation view.
            if (_settingsService.GetSettingAutomaticLogoutAfterOperationStart())
            {
                IShellViewModel viewModel = Ioc.Default.GetRequiredService<IShellViewModel>();
                viewModel.LogoutCommand.Execute(null);
                return;
            }
            NavigationService.SetViewCommand.Execute("StartedOperationView");
        }

        return;
    }

    /// <summary>
    /// The order status is checked first; a failed check returns to the previous view and leaves
    /// the date unchanged.
    /// </summary>
    public void DueDateAccept(object? x)
    {
        if (_orderService.CheckOrderStatus(OrderRepository?.SelectedOrder?.ID ?? -1).Item1 == false)
        {
            NavigationService.ReturnCommand.Execute(null);
            return;
        }

        // A parameter that is not a DateTime becomes null and is still passed on to ChangeDueDate.
        var date = x as DateTime?;
        // The local order copy is updated only when the service reports success. The text refresh
        // and the panel toggle happen in either case.
        if (_orderService.ChangeDueDate(OrderRepository?.SelectedOrder?.ID ?? -1, date))
            OrderRepository.SelectedOrder.DueDate = date;

        OnPropertyChanged("DueDateText");
        DueButtonIsToggled = !DueButtonIsToggled;
    }

    /// <summary>
    /// The shared selection view model is told to list machines before the view is shown.
    /// </summary>
    private void GoToMachineSelection()
    {
        var viewModel = Ioc.Default.GetService<WorkCardSelectionViewModel>();
        if (viewModel != null)
        {
            viewModel.SelectionType = SelectionType.Machine;
        }

        // The return command is swapped only while SetViewCommand runs, so anything reading
        // ReturnCommand during that navigation gets a command that reopens the selection view. The
        // previous command is restored right after.
        var returnCommand = NavigationService.ReturnCommand;
        NavigationService.ReturnCommand = new RelayCommand(() =>
        {
            NavigationService.SetViewCommand.Execute("WorkCardSelectionView");
        });

        NavigationService.SetViewCommand.Execute("WorkCardSelectionView");
        NavigationService.ReturnCommand = returnCommand;
    }

    /// <summary>
    /// Same flow as GoToMachineSelection, but for operations; it also sets the title to the "set
    /// operation" text after navigating.
    /// </summary>
    private void GoToOperationSelection()
    {
        var viewModel = Ioc.Default.GetService<WorkCardSelectionViewModel>();
        if (viewModel != null)
        {
            viewModel.SelectionType = SelectionType.Operation;
        }

        var returnCommand = NavigationService.ReturnCommand;
        NavigationService.ReturnCommand = new RelayCommand(() =>
        {
            NavigationService.SetViewCommand.Execute("WorkCardSelectionView");
        });

        NavigationService.SetViewCommand.Execute("WorkCardSelectionView");
        NavigationService.ReturnCommand = returnCommand;
        NavigationService.Title = LanguageManager.CommonManager.SetOperation;
    }

    /// <summary>
    /// Refreshes job states for all merged machines of the selected operation, then rebuilds the
    /// comments and the machine text. It does nothing when no operation is selected.
    /// </summary>
    private void CheckOperationState()
    {
        OrderOperation selectedOperation = OrderRepository.SelectedOperation;


        if (selectedOperation != null)
        {
            _jobService.GetJobStatesOnMachinesInOperation(UserRepository.SelectedUser.ID, selectedOperation.ID, MachineCenterRepository.MergedMachinesCollection);
        
            _commentsMessage = GetComments(out var hasComments);
            HasComments = hasComments;
            OnPropertyChanged("SelectedMachineText");
        }
    }

    /// <summary>
    /// Rebuilds the comments before showing them, so the dialog reflects the current order and
    /// operation even if HasComments is stale.
    /// </summary>
    private void ShowComments()
    {
        _commentsMessage = GetComments(out _);
        _dialogService.ShowMessage(new DialogParams
        {
            TextAlignment = TextAlignment.Left,
            Text = _commentsMessage,
            DialogButtons = DialogButtons.ButtonBarButtonOk
        });
    }

    public void GoToOperationHistory()
    {
        // History is shown only when the service returns at least one finished job; it is copied
        // into an observable collection on the order for the history view.
        ICollection<FinishedJob> history = _jobService.CheckOrderHistory(OrderRepository.SelectedOrder);

        if (history != null && history.Count > 0)
        {
            OrderRepository.SelectedOrder.OperationHistory = new ObservableCollection<FinishedJob>(history);
            NavigationService.SetViewCommand.Execute("OperationHistoryView");
        }
        else
        {
            // An empty or null history shows a short message that fades after a timeout instead of
            // navigating.
            _dialogService.ShowMessage(new DialogParams
            {
                DialogButtons = DialogButtons.ButtonBarButtonOk,
                FadeOptions = new FadeOptions() { FadeTime = 2.5 },
                YesButtonText = "Ok",
                Text = LanguageManager.CommonManager.NoOrderHistory
            });
        }
    }

    /// <summary>
    /// Joins the order comment, the operation's line comment under its operation code, and one
    /// "caption: value" line per additional field. hasComments is true exactly when the joined text
    /// is non-empty.
    /// </summary>
    private string GetComments(out bool hasComments)
    {
        string commentsMessage = string.Empty;

        if (OrderRepository.SelectedOrder != null)
        {
            if (!string.IsNullOrEmpty(OrderRepository.SelectedOrder.Comments))
            {
                commentsMessage = LanguageManager.CommonManager.Order + ": " + OrderRepository.SelectedOrder.Comments + " \n";
            }

            if (OrderRepository.SelectedOperation != null)
            {
                // Only a null line comment is skipped; an empty one still adds a line with the
                // operation code.
                if (OrderRepository.SelectedOperation.LineComment != null)
                {
                    commentsMessage = commentsMessage + OrderRepository.SelectedOperation.Operation.OperationCode + ": " + OrderRepository.SelectedOperation.LineComment + " \n";
                }
            }

            //comments from additional field settings
            foreach (var additionalField in OrderRepository.SelectedOrder.AdditionalFields ?? new List<OrderAdditionalFields>())
            {
                // Every additional field adds a line even when its value is empty, so an order
                // with fields always counts as having comments.
                commentsMessage = commentsMessage + additionalField.AdditionalField.Caption + ": " + additionalField.Value + "\n";
            }
        }

        // No order, or an order with nothing to show, yields an empty string and false.
        if (string.IsNullOrEmpty(commentsMessage))
        {
            hasComments = false;
            return commentsMessage;
        }

        hasComments = true;
        return commentsMessage;
    }
}
