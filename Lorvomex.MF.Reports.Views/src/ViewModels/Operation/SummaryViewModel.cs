/*
 * Backs the screen shown after an operation is finished. Loading refreshes the selected user's
 * started job together with its finished and planned jobs, shows or hides the good and bad
 * quantity fields from a setting, and opens note selection when notes are required, the rotten
 * quantity is non-zero and there is no comment yet. A note can be picked from a list through the
 * navigation service's selection view or typed in a text dialog whose close command saves it
 * through the job service. The new-operation command checks the order status before opening the
 * work card view and then clears the selected operation.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Sage.PL.Reports.DialogBox.Services;
using Sage.PL.Reports.Keyboard.Interfaces;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Entities;
using Lorvomex.MF.Reports.Interface.IDialogBox;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.ILocator;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Models;
using Lorvomex.MF.Reports.Models.DialogBox;
using Lorvomex.MF.Reports.Models.Utils;
using Lorvomex.MF.Reports.Views.Views.Operation;
using Lorvomex.MF.Reports.Views.Views.WorkCard;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Lorvomex.MF.Reports.Views.ViewModels.Operation
{
    public class SummaryViewModel : ObservableObject
    {
        private readonly IJobService _jobService;
        private readonly IWorkerNotesService _workerNotesService;
        private readonly INavigationService _navigationService;
        private readonly INumericKeyboardServices _numericKeyboardServices;
        private readonly ISettingsService _settingsService;
        private readonly IDialogService _dialogService;
        private readonly IKeyboardServices _keyboardServices;
        private readonly IViewsLocator _views;
        public SummaryView View;

        public IUserRepository UserRepository { get; }
        public IOrderRepository OrderRepository { get; }
        public ILanguageManager LanguageManager { get; }


        /// <summary>
        /// cleanerService and orderService are not kept in fields; only the NewOperationCommand
        /// lambda captures them.
        /// </summary>
        public SummaryViewModel(IUserRepository userRepository, IOrderRepository orderRepository, IJobService jobService, IDialogService dialogService, IWorkerNotesService workerNotesService, ICleanerService cleanerService, INavigationService navigationService, ILanguageManager languageManager, IOrderService orderService, INumericKeyboardServices numericKeyboardServices, ISettingsService settingsService, IViewsLocator views, IKeyboardServices keyboardServices)
        {
            UserRepository = userRepository;
            OrderRepository = orderRepository;
            LanguageManager = languageManager;
            _jobService = jobService;
            _dialogService = dialogService;
            _workerNotesService = workerNotesService;
            _navigationService = navigationService;
            _numericKeyboardServices = numericKeyboardServices;
            _settingsService = settingsService;
            _keyboardServices = keyboardServices;
            _views = views;

            LoadedCommand = new RelayCommand(Loaded);
            UnloadedCommand = new RelayCommand(Unloaded);


            // Async so the command can await the selection view's result before saving the chosen
            // note.
            AddNoteCommand = new AsyncRelayCommand(ShowNotesSelection);
            ShowKeyboardForNoteCommand = new RelayCommand(() =>
            {
                // A second note dialog is not opened while any dialog is already open.
                if (_dialogService.IsDialogOpen) return;
                // The last note of the finished job prefills the text; with no finished job the
                // text starts null.
                var job = _jobService.GetFinishedJob();
                _dialogService.ShowDialogForProperty(new DialogParams()
                {
                    DialogButtons = DialogButtons.ButtonBarButtonOkCancel,
                    LabelText = $"{LanguageManager.CommonManager.EnterTheTextOfTheNote}:",
                    YesButtonText = LanguageManager.CommonManager.Accept ?? "",
                    NoButtonText = LanguageManager.CommonManager.Cancel ?? "",
                    Text = job?.LastNote,
                    TextLength = 200,
                    Resolution = Resolution.Resolution16_9,
                    LabelVisibility = Visibility.Visible
                }, NoteDialogClosedCommand, _keyboardServices.OpenKeyboardCommand, _keyboardServices.SetFocusedControlCommand);
            });

            NewOperationCommand = new RelayCommand(() =>
            {
                // Uses the constructor parameter, which is the same instance stored in
                // _dialogService.
                if (dialogService.IsDialogOpen) return;
                // With no selected order, ID -1 is checked; navigation happens only if Item1 is
                // true, but the selected operation is cleared either way.
                if (orderService.CheckOrderStatus(OrderRepository.SelectedOrder?.ID ?? -1).Item1)
                    _navigationService.SetViewCommand.Execute(nameof(WorkCardView));
                cleanerService.CleanSelectedOperation();
            });

            NoteDialogClosedCommand = new RelayCommand<object>(NoteDialogClosed);
        }


        //Commands
        public ICommand LoadedCommand { get; set; }
        public ICommand UnloadedCommand { get; set; }
        public ICommand NewOperationCommand { get; set; }
        public ICommand AddNoteCommand { get; set; }
        public ICommand ShowKeyboardForNoteCommand { get; set; }
        public ICommand NoteDialogClosedCommand { get; set; }

        //Variables
        Visibility _isAvailableDataEntry { get; set; }

        public Visibility IsAvailableDataEntry
        {
            get { return _isAvailableDataEntry; }
            set
            {
                _isAvailableDataEntry = value;
                OnPropertyChanged(nameof(IsAvailableDataEntry));
            }
        }

        
        private void Loaded()
        {
            // Requires SelectedUser and its StartedJob to be set; the job is reread by id so
            // FinishedJob below holds current data.
            UserRepository.SelectedUser.StartedJob = _jobService.GetStartedJobWithWithFinshedJobAndPlanedJobById(UserRepository.SelectedUser.StartedJob.Id);
            var hideGoodAndBad = _settingsService.GetSettingHideGoodAndBadQuantityFields();
            // With the hide setting on, the good and bad quantity entry is Collapsed; otherwise it
            // is Visible.
            if (hideGoodAndBad)
                IsAvailableDataEntry = Visibility.Collapsed;
            else
                IsAvailableDataEntry = Visibility.Visible;

            // FinishedJob must be non-null here because QTYRotten is read without a null check.
            if (_settingsService.GetSettingRequireNotes() && (UserRepository.SelectedUser.StartedJob.FinishedJob.QTYRotten != 0))
            {
                var note = UserRepository.SelectedUser?.StartedJob?.FinishedJob?.Comments;
                if(string.IsNullOrEmpty(note))
                    ShowNotesSelection().ConfigureAwait(true);
            }
        }

        private void Unloaded()
        {
            // Closes the numeric keyboard if it is still open when leaving the screen.
            if (_numericKeyboardServices.IsNumericKeyboardOpen)
                _numericKeyboardServices.Close();
        }

        private async Task ShowNotesSelection()
        {
            var notes = new List<ProductionNotes>();
            // Keeps the operation-note links whose operation matches the selected operation and
            // takes the note from each.
            if(OrderRepository.SelectedOperation != null)
                notes = _workerNotesService.GetAllNotesOperation().ToList()
                    .Where(x => x.Operation.Id == OrderRepository.SelectedOperation.OperationId)
                    .Select(x => x.Notes).ToList();
            // Falls back to the general notes when no operation is selected or none is linked to
            // it; for example, an operation with zero linked notes shows the full list.
            if (notes.Count == 0)
                notes = _workerNotesService.GetNotes().ToList();
            // Each entry displays the note text and carries the ProductionNotes object, which
            // comes back as the selection result.
            var selectionList = notes.Select(x => new SelectionItem(x.Note, x)).ToList();
            // The template delegate returns the SummaryView navigation template from the
            // application resources, and the ShowNoteKeyboardButtonDataTemplate resource is used
            // for the first column.
            var selectionParam = new SelectionParam(_ => Application.Current.Resources["SummaryView"] as Common.Navigation.NavigationDataTemplate)
            {
                FirstColumn = 1,
                ItemSource = selectionList,
                FirstColumnItemTemplate = Application.Current.FindResource("ShowNoteKeyboardButtonDataTemplate") as DataTemplate
            };
            // Any result that is not a ProductionNotes, such as a cancelled selection, skips
            // saving and navigating back.
            if (await _navigationService.ShowSelectionView<ProductionNotes>(selectionParam, true, true) is ProductionNotes selectionResult)
            {
                // A missing finished job id is passed as -1; if saving fails, a message is shown,
                // and navigation returns from the selection view either way.
                if (!_workerNotesService.AddNoteToFinishedJob(selectionResult, UserRepository.SelectedUser?.StartedJob?.FinishedJobId ?? -1))
                    _dialogService.ShowMessage(LanguageManager.CommonManager.ProblemWithAddingNotes ?? "");
                _navigationService.ReturnCommand.Execute(null);
            }
            // The comment is checked on a freshly read job because the in-memory copy is not
            // refreshed after AddNoteToFinishedJob; while notes are required and the comment is
            // still empty, for example after a cancel, the selection opens again.
            var requireNotes = _settingsService.GetSettingRequireNotes();
            // The rotten quantity comes from the in-memory finished job loaded in Loaded.
            if (requireNotes && (UserRepository.SelectedUser.StartedJob.FinishedJob.QTYRotten != 0))
            {
                var note = _jobService.GetStartedJobWithWithFinshedJobAndPlanedJobById(UserRepository.SelectedUser.StartedJob.Id)?.FinishedJob?.Comments;
                if(string.IsNullOrEmpty(note))
                    await ShowNotesSelection().ConfigureAwait(true);
            }
        }

        private void NoteDialogClosed(object arg)
        {
            // Only an OK result saves the text; cancelling saves nothing.
            if (arg is ReturnParameters parameters && parameters.DialogResult == DialogResult.OK)
            {
                _jobService.AddNote(parameters.TextValue);
                // If the text dialog was opened from the selection view, navigation returns from
                // it too so the user lands back on the summary.
                if (_navigationService.SelectedView == _views.SelectionView)
                    _navigationService.ReturnCommand.Execute(null);
            }
        }
    }
}
