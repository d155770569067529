/*
 * Shows the operations of the user in UserRepository.SelectedUser as a grid and lets them open or
 * finish each one. Loading shows a progress bar, fetches and filters the rows on a worker thread,
 * and gives each row a ButtonDescription whose command depends on its JobStatus. Loading also puts
 * a button on the shell's top bar that swaps between this grid and the card view, and unloading
 * removes it. Row buttons call GoToOperation or Finish. GoToOperation rereads the job, checks
 * permissions, writes the chosen order, operation and machine into shared repositories and
 * navigates. RefreshView chains Unloaded and Loaded to rebuild the list when a job's state has
 * changed.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Sage.PL.Reports.Keyboard.Interfaces;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Common.Navigation;
using Lorvomex.MF.Reports.Interface.ILocator;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Interface.IDialogBox;
using Lorvomex.MF.Reports.Interface.IViewModel;
using Lorvomex.MF.Reports.Models;
using Lorvomex.MF.Reports.Models.DialogBox;
using Lorvomex.MF.Reports.Models.Operation;
using Lorvomex.MF.Reports.Models.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Lorvomex.MF.Reports.Views.Views.Operation;

// GridUserOperationsView - Tabela operacji aktualnie zalogowanego użytkownika .
namespace Lorvomex.MF.Reports.Views.ViewModels.Operation
{
    /// <summary>
    /// Selection state is handed to other screens through the order, machine-center and user
    /// repositories, not through navigation parameters.
    /// </summary>
    public class GridUserOperationsViewModel : ObservableObject
    {
        #region Common

        // Indeks widoku.
        public GridUserOperationsView View;

        // Serwis zleceń.
        private readonly IJobService _jobService;

        // Repozytorium maszyn i centrów maszynowych.
        private readonly IMachineCenterRepository _machineCenterRepository;
                
        // Serwis zlecen .
        private readonly IOrderService _orderService;

        // Serwis dialogów.
        private readonly IDialogService _dialogService;

        // Repozytorium zleceń.
        private readonly IOrderRepository _orderRepository;

        // Serwis nawigacji.
        private readonly INavigationService _navigationService;

        // Repozytorium użytkowników.
        public IUserRepository UserRepository { get; }

        // Język.
        public ILanguageManager LanguageManager { get; }

        // Klawiatura.
        public INumericKeyboardServices NumericKeyboardServices { get; }

        // Lista zadań.
        private ObservableCollection<OperationListView> _jobs = new ObservableCollection<OperationListView>();

        /// <summary>
        /// All dependencies come in through the constructor except the shell view model, which is
        /// resolved from Ioc.Default each time the top-bar button is set or cleared.
        /// </summary>
        public GridUserOperationsViewModel(
            IJobService jobService,
            IUserRepository userRepository,
            IOrderRepository orderRepository,
            INavigationService navigationService,
            IMachineCenterRepository machineCenterRepository,
            IOrderService orderService,
            INumericKeyboardServices numericKeyboardServices,
            ILanguageManager languageManager,
            IDialogService dialogService
            )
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

            // LoadedCommand is an AsyncRelayCommand, so the Task.Run fetch in Loaded runs off the
            // UI thread.
            LoadedCommand = new AsyncRelayCommand(Loaded);
            UnloadedCommand = new RelayCommand(Unloaded);
            FinishCommand = new RelayCommand<object>(Finish);
            GoToOperationCommand = new RelayCommand<object>(GoToOperation);
        }

        // Obsługa zdarzeń widoku.

        public ICommand LoadedCommand { get; set; }
        public ICommand UnloadedCommand { get; set; }
        /// <summary>
        /// SetButtonDescription gives row buttons GoToOperationCommand or FinishCommand and passes
        /// the row itself as CommandParameter.
        /// </summary>
        public ICommand GoToOperationCommand { get; set; }
        public ICommand FinishCommand { get;set; }

        // Widoczność paska postępu.
        private Visibility _progressBarVisibility;
        public Visibility ProgressBarVisibility
        {
            get => _progressBarVisibility;
            set
            {
                _progressBarVisibility = value;
                // The string must match the property name exactly, or bindings to it will not
                // update.
                OnPropertyChanged("ProgressBarVisibility");
            }
        }

        // Widoczność infomrmacji o braku zleceń.
        private Visibility _emptyJobVisibility;

        public Visibility EmptyJobVisibility
        {
            get => _emptyJobVisibility;
            set
            {
                _emptyJobVisibility = value;
                OnPropertyChanged("EmptyJobVisibility");
            }
        }

        // Pobieranie zleceń.
        public ObservableCollection<OperationListView> Jobs
        {
            get => _jobs;
            set
            {
                _jobs = value;
                OnPropertyChanged("Jobs");
            }
        }

        // Załadowanie.
        private async Task Loaded()
        {
            // The progress bar is shown before the fetch starts and hidden after it ends, whether
            // or not the fetch failed.
            ProgressBarVisibility = Visibility.Visible;

            // Pobieranie operacji użytkownika.
            await Task.Run(() => GetOperations());

            // Czy lista Zleceń zawiera jakieś elementy.
            if (Jobs.Count() == 0)
            {
                // After a failed fetch Jobs keeps its previous collection, so this reflects that
                // collection; during RefreshView that collection is the empty one set by Unloaded.
                EmptyJobVisibility = System.Windows.Visibility.Visible;
            }
            else
            {
                EmptyJobVisibility = System.Windows.Visibility.Hidden;
            }

            ProgressBarVisibility = Visibility.Hidden;

            // A new button is built on every load and its command is SwitchView.
            ButtonDescription buttonDescription = new ButtonDescription()
            {
                VectorIconPath = "M21.47,4.35L20.13,3.79V12.82L22.56,6.96C22.97,5.94 22.5,4.77 21.47,4.35M1.97,8.05L6.93,20C7.24,20.77 7.97,21.24 8.74,21.26C9,21.26 9.27,21.21 9.53,21.1L16.9,18.05C17.65,17.74 18.11,17 18.13,16.26C18.14,16 18.09,15.71 18,15.45L13,3.5C12.71,2.73 11.97,2.26 11.19,2.25C10.93,2.25 10.67,2.31 10.42,2.4L3.06,5.45C2.04,5.87 1.55,7.04 1.97,8.05M18.12,4.25A2,2 0 0,0 16.12,2.25H14.67L18.12,10.59",
                Command = new RelayCommand(SwitchView)
            };

            IShellViewModel shell = Ioc.Default.GetService<IShellViewModel>();
            // Unloaded sets this back to null, so the button only appears while this screen is
            // loaded.
            shell.ExtraButtonOnTopBar = buttonDescription;

            await Task.CompletedTask;
        }

        // Przed odładowaniem.
        private void Unloaded()
        {
            // Replacing the collection raises the Jobs change, so the bound grid empties before
            // any reload.
            Jobs = new ObservableCollection<OperationListView>();
            EmptyJobVisibility = System.Windows.Visibility.Visible;

            IShellViewModel shell = Ioc.Default.GetService<IShellViewModel>();
            shell.ExtraButtonOnTopBar = null;
        }

        // Zakończ operację.
        private void Finish(object startedOperation)
        {
            // A parameter that is not an OperationListView is ignored with no message.
            var currentlyOperationChosen = startedOperation as OperationListView;

            if (currentlyOperationChosen != null)
            {
                // Looks up the user's job by the row's PlannedJobId and the selected user's ID.
                var userOperation = _jobService.GetUserOperationByPlannedJobId(currentlyOperationChosen.PlannedJobId, UserRepository.SelectedUser.ID);
                // If no job is found, -1 is passed as the id; when CheckIsCompleted returns false,
                // the user is told the operation is not completed and the row stays as it was.
                if (!_jobService.CheckIsCompleted(userOperation?.Id ?? -1))
                {
                    _dialogService.ShowMessage(LanguageManager.CommonManager.HasNotBeenCompleted);
                    return;
                }

                // The row is marked complete locally once CheckIsCompleted has stored it, without
                // reloading, and its button is rebuilt so it hides.
                currentlyOperationChosen.OperationCompleted = true;
                currentlyOperationChosen.JobStatus = JobStatus.Completed;
                SetButtonDescription(currentlyOperationChosen);
            }
        }

        // Przejdz do operacji.
        private void GoToOperation(object arg)
        {
            // A parameter of any other type skips the try block and goes straight to the refresh
            // at the end.
            if (arg is OperationListView operation)
            {
                try
                {
                    // Sprawdzenie uprawnień.
                    if (!UserRepository.IsPermitted(permission => permission.OperationReporting))
                    {
                        // The ?? "" guard passes an empty message when the translation is null.
                        _dialogService.ShowMessage(LanguageManager.CommonManager.NoAuthorizationToReportAnOperation ?? "");
                        return;
                    }

                    // Pobranie zlecenia z bazy danych.
                    // Jeżeli zlecenie nie istnieje to znaczy, że zostało anulowane.
                    PlannedJob jobFromDB = _jobService.GetUserOperationByPlannedJobId(operation.PlannedJobId, UserRepository.SelectedUser.ID);

                    if (jobFromDB == null)
                    {
                        // A null job ends the flow here: the user must confirm the dialog, and
                        // then the list is reloaded.
                        _dialogService.ShowDialog(new DialogParams()
                        {
                            DialogButtons = DialogButtons.ButtonBarButtonOk,
                            Text = LanguageManager.CommonManager.WarningTheOperationStatusHasBeenChangedToCanceled + " \n " + LanguageManager.CommonManager.TheViewWillBeRefreshed,
                            YesButtonText = "Ok"
                        });

                        // The refresh task is started and not awaited, so GoToOperation returns
                        // before the list has been reloaded.
                        RefreshView().ConfigureAwait(false);

                        return;
                    }

                    // Sprawdź czy użytkownik ma uprawnienia do operacji.
                    if (!UserRepository.IsSelectedErpUserPermittedToOrderType(jobFromDB?.OrderOperation?.Order?.OrderType))
                    {
                        // This check runs after the null check, so the order type always comes
                        // from a job that exists.
                        _dialogService.ShowMessage(LanguageManager.CommonManager.NoDepartmentPermissionToOrder ?? "");
                        return;
                    }

                    // Pobranie całego zlecenia na potrzeby prezentacji w widoku karty operacji.
                    _orderRepository.SelectedOrder = _orderService.GetOrderWithAllDependencies(jobFromDB?.OrderOperation?.OrderId ?? -1);

                    // Operacja nie rozpoczęta.
                    if (jobFromDB.JobStatus == JobStatus.Planned)
                    {
                        // Załadowanie zaznaczonej maszyny wywolanej na fiszce planist.
                        if (jobFromDB.MachineID is not null)
                        {
                            // The cast cannot fail because MachineID was checked for null just
                            // above.
                            var machine = _jobService.GetMachineById((int)jobFromDB.MachineID);

                            if (machine is not null)
                            {
                                // With no MachineCenterName, the match is by machine id only.
                                // Otherwise the merged entry's center must also match: for machine
                                // 7 with MachineCenterId 3, only the entry with Machine.ID 7 and
                                // MachineCenter.ID 3 is picked, and null if there is none.
                                if (string.IsNullOrWhiteSpace(jobFromDB.MachineCenterName))
                                {
                                    _machineCenterRepository.SelectedMergedMachines =
                                    _machineCenterRepository.MergedMachinesCollection.FirstOrDefault(xx => xx.Machine.ID == jobFromDB.MachineID);
                                }
                                else
                                {
                                    _machineCenterRepository.SelectedMergedMachines =
                                    _machineCenterRepository.MergedMachinesCollection.FirstOrDefault(xx => xx.Machine.ID == jobFromDB.MachineID && xx.MachineCenter?.ID == machine.MachineCenterId);
                                }
                            }
                            else
                            {
                                // If GetMachineById finds nothing, matching falls back to the
                                // machine id alone.
                                _machineCenterRepository.SelectedMergedMachines = _machineCenterRepository.MergedMachinesCollection.FirstOrDefault(xx => xx.Machine.ID == jobFromDB.MachineID);
                            }
                        }
                        else
                        {
                            // Clearing the selection keeps a machine chosen on an earlier screen
                            // from carrying over to this operation.
                            _machineCenterRepository.SelectedMergedMachines = null;
                        }

                        // Item1 of the tuple from CheckOrderStatus decides the route; without a
                        // selected order the id -1 is checked.
                        if (_orderService.CheckOrderStatus(_orderRepository.SelectedOrder?.ID ?? -1).Item1)
                        {
                            _orderRepository.SelectedOperation = jobFromDB.OrderOperation;
                            _navigationService.SetViewCommand.Execute("WorkCardView");
                        }
                        else
                        {
                            // The operation is still stored as selected, but the list is reloaded
                            // and no navigation happens.
                            _orderRepository.SelectedOperation = jobFromDB.OrderOperation;
                            RefreshView().ConfigureAwait(false);
                        }


                        return;
                    }

                    // Operacja w trakcie.
                    if (jobFromDB.JobStatus == JobStatus.Started)
                    {
                        // If the job has no StartedJob, the exception is caught below, shown to
                        // the user, and the list is refreshed.
                        var startedJob = _jobService.GetStartedJobWithWithFinshedJobAndPlanedJobById(jobFromDB.StartedJob.Id);
                        if (startedJob?.MachineID is not null)
                        {
                            // When the started job's Machine is loaded, its center must match too;
                            // when it is null, only the machine id is compared.
                            _machineCenterRepository.SelectedMergedMachines =
                            _machineCenterRepository.MergedMachinesCollection.FirstOrDefault(xx => xx.Machine.ID == startedJob.MachineID
                                && (startedJob.Machine == null || xx.MachineCenter?.ID == startedJob.Machine.MachineCenterId));
                        }
                        else
                        {
                            _machineCenterRepository.SelectedMergedMachines = null;
                        }

                        // The started job is stored on the shared selected user before navigating
                        // to the started-operation screen.
                        UserRepository.SelectedUser.StartedJob = startedJob;
                        _orderRepository.SelectedOperation = jobFromDB.OrderOperation;
                        _navigationService.SetViewCommand.Execute(nameof(StartedOperationView));
                        return;
                    }
                }
                catch (Exception e)
                {
                    _dialogService.ShowMessage(e.Message);
                }
            }

            // Reached after an exception or a status other than Planned and Started, and then
            // the list is reloaded.
            RefreshView().ConfigureAwait(false);
        }

        /// <summary>
        /// Swaps between the grid and card views by comparing the current view with the templates
        /// stored in application resources. If neither matches, nothing happens, and any exception
        /// is ignored, leaving the current view.
        /// </summary>
        private void SwitchView()
        {
            try
            {
                // The comparison is between NavigationDataTemplate instances taken from
                // Application.Current.Resources.
                if (_navigationService.SelectedView == (NavigationDataTemplate)Application.Current.Resources[nameof(GridUserOperationsView)])
                {
                    // Steps back from the current view first and then opens the other one.
                    _navigationService.ReturnCommand.Execute(null);
                    _navigationService.SetViewCommand.Execute("CardsUserOperationsView");
                    return;
                }

                if (_navigationService.SelectedView == (NavigationDataTemplate)Application.Current.Resources["CardsUserOperationsView"])
                {
                    _navigationService.ReturnCommand.Execute(null);
                    _navigationService.SetViewCommand.Execute(nameof(GridUserOperationsView));
                    return;
                }
            }
            catch (Exception)
            {

            }
        }

        // Odświeżeie widoku.
        private async Task RefreshView()
        {
            // Unloaded empties the list and removes the top-bar button; Loaded then fetches again
            // and puts the button back.
            Unloaded();
            await Loaded();
        }

        /// <summary>
        /// Runs on a worker thread. A failure is shown to the user and the previous Jobs collection
        /// stays.
        /// </summary>
        private void GetOperations()
        {
            try
            {
                // Clears the selected user's UserOperations, then gets the rows passed through
                // FiltrOperations.
                var jobs = GetOperationsFromDb();

                foreach (var job in jobs)
                {
                    // A null OrderOperationId is sent as 0.
                    job.StateOperationInfo = _jobService.GetStateOperationInfo(job.OrderOperationId.GetValueOrDefault(), UserRepository.SelectedUser.ID, job.PlannedJobId);
                    SetButtonDescription(job);
                }

                // OrderBy on a bool puts false before true, so unfinished operations come first;
                // OrderBy is stable, so rows keep the service's order within each group.
                Jobs = new ObservableCollection<OperationListView>(jobs.OrderBy(c => c.OperationCompleted));

            }
            catch (Exception e)
            {
                // The message is shown and Jobs is left unchanged.
                _dialogService.ShowMessage(e.Message);
            }
        }

        // Pobranie listy pojedynczych operacji operatora na bazie informacji z tabeli PlannedJob i powiązanych encji.
        private ICollection<OperationListView> GetOperationsFromDb()
        {
            UserRepository.SelectedUser.UserOperations.Clear();
            ICollection<OperationListView> operationList = _jobService.GetUserOperationListView(UserRepository.SelectedUser.ID);
            // Only the list returned by FiltrOperations reaches the grid.
            return _jobService.FiltrOperations(operationList);
        }

        // Ustawienie przycisku dla operacji.
        private void SetButtonDescription(OperationListView plannedJob)
        {
            // A null row gets no button.
            if (plannedJob == null)
                return;

            ButtonDescription buttonDescription = new ButtonDescription();
            // The row itself is the parameter, so Finish and GoToOperation receive the
            // OperationListView directly.
            buttonDescription.CommandParameter = plannedJob;

            // Planned and Started both open the operation view; only Stopped finishes directly
            // from the list. Completed and any other status get no command, and Completed also
            // hides the button.
            switch (plannedJob.JobStatus)
            {
                case JobStatus.Planned:
                    buttonDescription.Command = GoToOperationCommand;
                    buttonDescription.Caption = LanguageManager.CommonManager.Start;
                    break;

                case JobStatus.Started:
                    buttonDescription.Command = GoToOperationCommand;
                    buttonDescription.Caption = LanguageManager.CommonManager.Continue;
                    break;

                case JobStatus.Stopped:
                    buttonDescription.Command = FinishCommand;
                    buttonDescription.Caption = LanguageManager.CommonManager.Finish;
                    break;

                case JobStatus.Completed:
                    buttonDescription.Visibility = Visibility.Hidden;
                    break;
            }

            // The new button replaces any earlier one on the row, which is how Finish hides a
            // row's button after completion.
            plannedJob.ButtonDescription = buttonDescription;
        }
        #endregion
    }
}
