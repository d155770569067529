/*
 * Shows the selected user's operations as cards sorted into four status collections and sends each
 * card's button to the matching workflow. Loaded reads the list on a worker thread and hands each
 * item to AssignOperationsToCollections, which gives it a ButtonDescription wired to
 * GoToOperationCommand or FinishCommand; Loaded also puts a layout-switch button on the shell's
 * top bar. Unloaded swaps in empty collections and removes that button. GoToOperation re-reads the
 * job, checks permissions, stores the order, operation, machine and started job in the shared
 * repositories, and then opens a view by name. RefreshView is an unload followed by a load, and it
 * is called after actions and when data is stale.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using DevExpress.XtraRichEdit.Fields.Expression;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Common.Navigation;
using Lorvomex.MF.Reports.Entities;
using Lorvomex.MF.Reports.Interface.IDialogBox;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.ILocator;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Interface.IViewModel;
using Lorvomex.MF.Reports.Models;
using Lorvomex.MF.Reports.Models.DialogBox;
using Lorvomex.MF.Reports.Models.Machine;
using Lorvomex.MF.Reports.Models.Operation;
using Lorvomex.MF.Reports.Models.User;
using Lorvomex.MF.Reports.Models.Utils;
using Sage.PL.Reports.Keyboard.Interfaces;
using Lorvomex.MF.Reports.Views.Views.Operation;
using Application = System.Windows.Application;

namespace Lorvomex.MF.Reports.Views.ViewModels.Operation
{
    public class CardsUserOperationsViewModel : ObservableObject
    {

        #region Refences

        /// <summary>
        /// SelectedUser on this repository supplies the user ID for every job query here, and it
        /// receives the StartedJob before a started operation is opened.
        /// </summary>
        public IUserRepository UserRepository { get; }
        public ILanguageManager LanguageManager { get; }
        public INumericKeyboardServices
            NumericKeyboardServices { get; }

        #endregion

        private readonly IJobService _jobService;
        private readonly IShellViewModel _shellViewModel;
        private readonly IMachineCenterRepository _machineCenterRepository;
        private readonly IOrderService _orderService;
        private readonly IDialogService _dialogService;
        private readonly IOrderRepository _orderRepository;
        private readonly INavigationService _navigationService;
        /// <summary>
        /// There is one collection per job status, and AssignOperationsToCollections picks the one
        /// an item joins from its JobStatus.
        /// </summary>
        private ObservableCollection<OperationListView>
           _jobsPlanned = new ObservableCollection<OperationListView>();
        private ObservableCollection<OperationListView>
            _jobsStarted = new ObservableCollection<OperationListView>();
        private ObservableCollection<OperationListView>
           _jobsStopped = new ObservableCollection<OperationListView>();
        private ObservableCollection<OperationListView>
         _jobsFinished = new ObservableCollection<OperationListView>();

        /// <summary>
        /// The commands are created here, before any load, because AssignOperationsToCollections
        /// copies GoToOperationCommand and FinishCommand into each card's ButtonDescription at the
        /// moment the card is built.
        /// </summary>
        public CardsUserOperationsViewModel(IJobService jobService, IUserRepository userRepository, IOrderRepository orderRepository
            , INavigationService navigationService, IMachineCenterRepository machineCenterRepository, IOrderService orderService
            , INumericKeyboardServices numericKeyboardServices, ILanguageManager languageManager, IDialogService dialogService)
        {
            _navigationService = navigationService;
            _orderRepository = orderRepository;
            NumericKeyboardServices = numericKeyboardServices;
            LanguageManager = languageManager;
            _jobService = jobService;
            _machineCenterRepository = machineCenterRepository;
            _orderService = orderService;
            _dialogService = dialogService;
            UserRepository = userRepository;
            LoadedCommand = new AsyncRelayCommand(Loaded);
            UnloadedCommand = new RelayCommand(Unloaded);
            FinishCommand = new RelayCommand<object>(Finish);
            GoToOperationCommand = new RelayCommand<object>(GoToOperation);
        }

        public ICommand
            LoadedCommand { get; set; }
        public ICommand
            UnloadedCommand { get; set; }
        public ICommand
          GoToOperationCommand { get; set; }
        public ICommand
        FinishCommand { get; set; }
        public CardsUserOperationsView View;
        private Visibility _progressBarVisibility;

        #region Collections

        /// <summary>
        /// Loaded sets this to Visible before the database read and to Hidden once the read has
        /// finished or failed.
        /// </summary>
        public Visibility ProgressBarVisibility
        {
            get => _progressBarVisibility;
            set
            {
                _progressBarVisibility = value;
                OnPropertyChanged("ProgressBarVisibility");
            }
        }
        public ObservableCollection<OperationListView> JobsPlanned
        {
            get => _jobsPlanned;
            set
            {
                _jobsPlanned = value;
                OnPropertyChanged("JobsPlanned");
            }
        }

        public ObservableCollection<OperationListView> JobsStarted
        {
            get => _jobsStarted;
            set
            {
                _jobsStarted = value;
                OnPropertyChanged("JobsStarted");
            }
        }

        public ObservableCollection<OperationListView> JobsStopped
        {
            get => _jobsStopped;
            set
            {
                _jobsStopped = value;
                OnPropertyChanged("JobsStopped");
            }
        }
        public ObservableCollection<OperationListView> JobsFinished
        {
            get => _jobsFinished;
            set
            {
                _jobsFinished = value;
                OnPropertyChanged("JobsFinished");
            }
        }

        #endregion

        /// <summary>
        /// The database read runs off the UI thread, and the continuation fills the collections
        /// back on the calling context. A failure is shown to the user and the progress bar is
        /// still hidden. The top-bar button switches between card and grid layouts.
        /// </summary>
        private async Task Loaded()
        {
            ProgressBarVisibility = Visibility.Visible;
            try
            {
                var jobsFromDb = await Task.Run(() => GetOperationsFromDb());
                // SetOperations only adds items, so it relies on empty collections: they start
                // empty at construction, and RefreshView empties them by calling Unloaded first.
                SetOperations(jobsFromDb);
            }
            catch (Exception ex)
            {
                _dialogService.ShowMessage(ex.Message);
            }
            ProgressBarVisibility = Visibility.Hidden;
            var switchViewButton = new ButtonDescription
            {
                VectorIconPath = "M21.47,4.35L20.13,3.79V12.82L22.56,6.96C22.97,5.94 22.5,4.77 21.47,4.35M1.97,8.05L6.93,20C7.24,20.77 7.97,21.24 8.74,21.26C9,21.26 9.27,21.21 9.53,21.1L16.9,18.05C17.65,17.74 18.11,17 18.13,16.26C18.14,16 18.09,15.71 18,15.45L13,3.5C12.71,2.73 11.97,2.26 11.19,2.25C10.93,2.25 10.67,2.31 10.42,2.4L3.06,5.45C2.04,5.87 1.55,7.04 1.97,8.05M18.12,4.25A2,2 0 0,0 16.12,2.25H14.67L18.12,10.59",
                Command = new RelayCommand(SwitchView),
            };
            // The shell is looked up in the Ioc container here rather than through the
            // constructor, and Unloaded makes the same lookup to clear the button again.
            var shell = Ioc.Default.GetService<IShellViewModel>();
            shell.ExtraButtonOnTopBar = switchViewButton;

            await Task.CompletedTask;
        }

        /// <summary>
        /// New collection instances are assigned instead of clearing the old ones, and each setter
        /// raises PropertyChanged so bound views move to the empty collections. Clearing
        /// ExtraButtonOnTopBar removes the switch button that Loaded added.
        /// </summary>
        private void Unloaded()
        {
            JobsFinished = new ObservableCollection<OperationListView>();
            JobsStopped = new ObservableCollection<OperationListView>();
            JobsStarted = new ObservableCollection<OperationListView>();
            JobsPlanned = new ObservableCollection<OperationListView>();
            var shell = Ioc.Default.GetService<IShellViewModel>();
            shell.ExtraButtonOnTopBar = null;
        }

        /// <summary>
        /// The Finish button of stopped cards is bound here. The job is looked up again by
        /// PlannedJobId and the selected user's ID, and -1 is passed to CheckIsCompleted when no
        /// job is found. The view refreshes only if both calls succeed; otherwise the exception
        /// message is shown and the cards stay as they are.
        /// </summary>
        private async void Finish(object startedOperation)
        {
            if (startedOperation is OperationListView jobView)
            {
                try
                {
                    var job = _jobService.GetUserOperationByPlannedJobId(jobView.PlannedJobId, UserRepository.SelectedUser.ID);
                    _jobService.CheckIsCompleted(job?.Id ?? -1);
                    await RefreshView();
                }
                catch (Exception ex)
                {
                    _dialogService.ShowMessage(ex.Message);
                }
            }
        }

        /// <summary>
        /// The Start and Continue buttons are handled here. The RefreshView at the end runs when
        /// the argument is not an OperationListView, after a caught exception, or when the job's
        /// current status is neither Planned nor Started, for example when a card shown as planned
        /// has since been stopped. Every successful branch returns before reaching it.
        /// </summary>
        private void GoToOperation(object arg)
        {
            if (arg != null && arg is OperationListView selectedOperation)
            {

                try
                {
                    // Permission is checked before any database read, so a user without it sees
                    // only the message and the list is not refreshed.
                    if (!UserRepository.IsPermitted((WorkerPermissions permission) => permission.OperationReporting))
                    {
                        _dialogService.ShowMessage(LanguageManager.CommonManager.NoAuthorizationToReportAnOperation ?? "");
                        return;
                    }
                    // The job is fetched again from the database instead of trusting the card, so
                    // a status that changed since the list was loaded is seen.
                    var jobFromDB =
                      _jobService.GetUserOperationByPlannedJobId(selectedOperation.PlannedJobId,
                          UserRepository.SelectedUser.ID);

                    // A null result is reported as a cancelled operation, and the list is rebuilt
                    // so the stale card disappears.
                    if (jobFromDB == null)
                    {
                        _dialogService.ShowDialog(new DialogParams
                        {
                            DialogButtons = DialogButtons.ButtonBarButtonOk,
                            Text = $"{LanguageManager.CommonManager.WarningTheOperationStatusHasBeenChangedToCanceled} \n {LanguageManager.CommonManager.TheViewWillBeRefreshed}",
                            YesButtonText = "Ok"
                        });
                        RefreshView().ConfigureAwait(false);
                        return;
                    }

                    // The order-type check needs the fetched job, so it comes after the fetch; a
                    // null order type is passed through as it is.
                    if (!UserRepository.IsSelectedErpUserPermittedToOrderType(jobFromDB?.OrderOperation?.Order?.OrderType))
                    {
                        _dialogService.ShowMessage(LanguageManager.CommonManager.NoDepartmentPermissionToOrder ?? "");
                        return;
                    }

                    // The full order is stored before branching, so the repository holds it
                    // whichever view opens next; a missing order ID becomes -1.
                    _orderRepository.SelectedOrder = _orderService.GetOrderWithAllDependencies(jobFromDB?.OrderOperation?.Order?.ID ?? -1);

                    switch (jobFromDB.JobStatus)
                    {
                        case JobStatus.Planned:

                            // When the machine record is found, the merged entry must match both
                            // the machine ID and the machine-center ID. When it is not found, the
                            // first entry with that machine ID is used. A job with no machine ID
                            // clears the selection.
                            if (jobFromDB.MachineID != null)
                            {
                                var machine = _jobService.GetMachineById(jobFromDB.MachineID.Value);
                                if (machine != null)
                                {
                                    _machineCenterRepository.SelectedMergedMachines =
                                        _machineCenterRepository.MergedMachinesCollection.FirstOrDefault(
                                            xx => xx.Machine.ID == jobFromDB.MachineID &&
                                                  xx.MachineCenter?.ID == machine.MachineCenterId);
                                }
                                else
                                {
                                    _machineCenterRepository.SelectedMergedMachines =
                                        _machineCenterRepository.MergedMachinesCollection.FirstOrDefault(xx =>
                                            xx.Machine.ID == jobFromDB.MachineID);
                                }

                            }
                            else
                            {
                                _machineCenterRepository.SelectedMergedMachines = null;
                            }

                            // Item1 of the order status check chooses the path: true opens
                            // WorkCardView, and false stays here and reloads the list.
                            // SelectedOperation is set in both cases.
                            if (_orderService.CheckOrderStatus(_orderRepository.SelectedOrder?.ID ?? -1).Item1)
                            {
                                _orderRepository.SelectedOperation = jobFromDB.OrderOperation;
                                _navigationService.SetViewCommand.Execute("WorkCardView");
                            }
                            else
                            {
                                _orderRepository.SelectedOperation = jobFromDB.OrderOperation;
                                RefreshView().ConfigureAwait(false);
                            }


                            return;
                        case JobStatus.Started:
                            // The started job is reloaded together with its finished and planned
                            // jobs. Its machine is matched by ID, and also by machine center only
                            // when its Machine record is present.
                            var startedJob = _jobService.GetStartedJobWithWithFinshedJobAndPlanedJobById(jobFromDB.StartedJob.Id);
                            if (startedJob?.MachineID != null)
                            {
                                _machineCenterRepository.SelectedMergedMachines = _machineCenterRepository.MergedMachinesCollection.FirstOrDefault(xx => xx.Machine.ID == startedJob.MachineID
                                    && (startedJob.Machine == null || xx.MachineCenter?.ID == startedJob.Machine.MachineCenterId));
                            }
                            else
                            {
                                _machineCenterRepository.SelectedMergedMachines = null;
                            }
                            // The started job is stored on the shared user before
                            // StartedOperationView is opened.
                            UserRepository.SelectedUser.StartedJob = startedJob;
                            _orderRepository.SelectedOperation = jobFromDB.OrderOperation;
                            _navigationService.SetViewCommand.Execute("StartedOperationView");
                            return;
                    }
                }
                catch (Exception ex)
                {
                    _dialogService.ShowMessage(ex.Message);
                }
            }
            RefreshView().ConfigureAwait(false);
        }

        /// <summary>
        /// Switches between the card and grid layouts by comparing the current
        /// NavigationDataTemplate with the application resources of those names. ReturnCommand runs
        /// first, and then SetViewCommand opens the other layout. If the current view is neither
        /// layout, nothing happens.
        /// </summary>
        private void SwitchView()
        {
            try
            {

                if (_navigationService.SelectedView == (NavigationDataTemplate)Application.Current.Resources["GridUserOperationsView"])
                {
                    _navigationService.ReturnCommand.Execute(null);
                    _navigationService.SetViewCommand.Execute("CardsUserOperationsView");
                }
                else if (_navigationService.SelectedView == (NavigationDataTemplate)Application.Current.Resources["CardsUserOperationsView"])
                {
                    _navigationService.ReturnCommand.Execute(null);
                    _navigationService.SetViewCommand.Execute("GridUserOperationsView");
                }
            }
            catch (Exception ex)
            {
                
            }
        }

        /// <summary>
        /// Unloaded runs first so the reload starts from empty collections; without it, Loaded
        /// would add every operation a second time. Unloaded also removes the top-bar button, which
        /// Loaded then adds again.
        /// </summary>
        private async Task RefreshView()
        {
            Unloaded();
            await Loaded().ConfigureAwait(false);
        }

        private void SetOperations(ICollection<OperationListView> jobsFromDb)
        {
            foreach (var plannedJob in jobsFromDb)
            {
                AssignOperationsToCollections(plannedJob);

            }
        }

        /// <summary>
        /// Runs on a worker thread started by Loaded. It clears SelectedUser.UserOperations,
        /// fetches the user's operation list by user ID and returns it after FiltrOperations,
        /// without touching the bound collections.
        /// </summary>
        private ICollection<OperationListView> GetOperationsFromDb()
        {
            UserRepository.SelectedUser.UserOperations.Clear();
            var plannedJobs = _jobService.GetUserOperationListView(UserRepository.SelectedUser.ID);
            return _jobService.FiltrOperations(plannedJobs);
        }

        /// <summary>
        /// Each card gets a ButtonDescription whose CommandParameter is the item itself, so
        /// GoToOperation and Finish receive the OperationListView. Planned and Started cards open
        /// the operation with the captions Start and Continue, Stopped cards call Finish, and
        /// Completed cards hide the button. A null item is skipped, and an item whose status
        /// matches none of the four cases is not added to any collection.
        /// </summary>
        private void AssignOperationsToCollections(OperationListView plannedJob)
        {
            if (plannedJob == null) return;

            var buttonDescription = new ButtonDescription();
            buttonDescription.CommandParameter = plannedJob;
            switch (plannedJob.JobStatus)
            {
                case JobStatus.Planned:
                    buttonDescription.Command = GoToOperationCommand;
                    buttonDescription.Caption = LanguageManager.CommonManager.Start;
                    plannedJob.ButtonDescription = buttonDescription;
                    JobsPlanned.Add(plannedJob);
                    break;
                case JobStatus.Started:
                    buttonDescription.Command = GoToOperationCommand;
                    buttonDescription.Caption = LanguageManager.CommonManager.Continue;
                    plannedJob.ButtonDescription = buttonDescription;
                    JobsStarted.Add(plannedJob);
                    break;
                case JobStatus.Stopped:
                    buttonDescription.Command = FinishCommand;
                    buttonDescription.Caption = LanguageManager.CommonManager.Finish;
                    plannedJob.ButtonDescription = buttonDescription;
                    JobsStopped.Add(plannedJob);
                    break;
                case JobStatus.Completed:
                    buttonDescription.Visibility = Visibility.Collapsed;
                    plannedJob.ButtonDescription = buttonDescription;
                    JobsFinished.Add(plannedJob);
                    break;
            }

        }


    }
}
