/*
 * Runs a paged picker. The caller fills ItemsSource, Columns, Rows and the templates, and on load
 * the items are wrapped in a CollectionViewSource that the base class's page commands move
 * through. Choosing an item stores it in Result, unwrapped from SelectionItem, and clears
 * IsActive. When notes are required and the list offers production notes for a started job that
 * has a rotten quantity but no comment yet, loading locks the shell's navigation, logout and
 * scanner until unload. Unloading closes any open keyboard, calls ReturnFunc with null and gives
 * the shell back its buttons and scan command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Lorvomex.MF.Reports.Common.Navigation;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Utils.Extensions;
using Lorvomex.MF.Reports.Common.PaginationBase;
using Lorvomex.MF.Reports.Common.PaginationBase.Commands;
using Lorvomex.MF.Reports.Interface.IDialogBox;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Interface.IViewModel;
using Lorvomex.MF.Reports.Views.Views.Selection;
using Sage.PL.Reports.Keyboard.Interfaces;
using Lorvomex.MF.Reports.Entities;
using Lorvomex.MF.Reports.Models;
using Lorvomex.MF.Reports.Models.Utils;
using Application = System.Windows.Application;


namespace Lorvomex.MF.Reports.Views.ViewModels.Selection
{
    public class SelectionViewModel : PageViewModelBase, ISelectionViewModel
    {

        private DataTemplate _buttonTemplate;
        private readonly IShellViewModel _shellViewModel;
        private readonly ISettingsService _settingsService;
        private readonly IUserRepository _userRepository;
        private readonly IJobService _jobService;
        private readonly INumericKeyboardServices _numericKeyboardServices;
        private readonly IKeyboardServices _keyboardServices;
        private readonly IDialogService _dialogService;
        private ICommand _shellScanCommand;

        public SelectionViewModel(IShellViewModel shellViewModel, ISettingsService settingsService, IUserRepository userRepository,
            IJobService jobService, INumericKeyboardServices numericKeyboardServices, IKeyboardServices keyboardServices, IDialogService dialogService)
        {
            NextPageCommand = new NextPageCommand(this);
            PreviousPageCommand = new PreviousPageCommand(this);
            PreviousPageEnabled = false;
            LoadedCommand = new RelayCommand(Loaded);
            UnloadedCommand = new RelayCommand(UnLoaded);
            // A SelectionItem gives up its ObjectData, and any other argument, including null, is
            // stored as it is. IsActive turns false on every selection.
            ItemSelectedCommand = new RelayCommand<object>((c) =>
            {
                if (c is SelectionItem item)
                {
                    Result = item.ObjectData;
                }
                else
                {
                    Result = c;
                }

                IsActive = false;
            });
            _shellViewModel = shellViewModel;
            _settingsService = settingsService;
            _userRepository = userRepository;
            _jobService = jobService;
            _numericKeyboardServices = numericKeyboardServices;
            _keyboardServices = keyboardServices;
            _dialogService = dialogService;
            
        }

        private void Loaded()
        {
            // The shell's scan command is saved on every load, before it can be replaced below, so
            // UnLoaded can always put the original back.
            _shellScanCommand = _shellViewModel.CodeScannedCommand;
            if (_settingsService.GetSettingRequireNotes())
            {
                if (ItemsSource?.OfType<SelectionItem>().Any(x => x.ObjectData is ProductionNotes) == true)
                {
                    // The rotten quantity is read from the started job held in memory, but the
                    // comment is checked on a fresh database read of that job. A comment already
                    // stored in the database therefore lets the screen open without the lock.
                    if (_userRepository.SelectedUser.StartedJob.FinishedJob.QTYRotten != 0)
                    {
                        var starterJob =
                            _jobService.GetStartedJobWithWithFinshedJobAndPlanedJobById(_userRepository.SelectedUser
                                .StartedJob.Id);
                        string Comment=starterJob.FinishedJob.Comments;
                        if (string.IsNullOrEmpty(Comment))
                        {
                            // The lock disables the navigation buttons and logout and replaces
                            // scanning with a no-op command; UnLoaded undoes all three.
                            _shellViewModel.NaviagtionButtonsEnabled = false;
                            _shellViewModel.IsLogoutEnabled = false;
                            _shellViewModel.CodeScannedCommand = new RelayCommand(EmptyCommand);
                        }
                    }
                }

            }
            IsActive = true;
            // Dispatcher.Invoke runs InitializeViewList synchronously on the UI thread, and it is
            // skipped when there is no current application.
            Application.Current?.Dispatcher?.Invoke(InitializeViewList);
        }

        /// <summary>
        /// ReturnFunc receives null, and the chosen value stays in Result. The shell's navigation,
        /// logout and saved scan command are restored even when Loaded did not lock them.
        /// </summary>
        private void UnLoaded()
        {
            if (_numericKeyboardServices.IsNumericKeyboardOpen)
                _numericKeyboardServices.Close();
            if (_keyboardServices.IsKeyboardOpen)
                _keyboardServices.CloseKeyboard();
            IsActive = false;
            ReturnFunc?.Invoke(null);
            _shellViewModel.NaviagtionButtonsEnabled = true;
            _shellViewModel.IsLogoutEnabled = true;
            _shellViewModel.CodeScannedCommand = _shellScanCommand;
        }

        private void EmptyCommand()
        {
            
        }

        public DataTemplate ButtonTemplate
        {
            get => _buttonTemplate;
            set
            {
                _buttonTemplate = value;
                OnPropertyChanged("ButtonTemplate");
            }
        }

        /// <summary>
        /// Columns starts at 0 and Rows at 4. Because ItemPerPage is Columns * Rows, leaving
        /// Columns at 0 gives 0 * 4 = 0 items per page.
        /// </summary>
        private int _columns;



        public int Columns
        {
            get => _columns;
            set
            {
                _columns = value;
                OnPropertyChanged("Columns");
            }
        }

        private int _rows = 4;



        public int Rows
        {
            get => _rows;
            set
            {
                _rows = value;
                OnPropertyChanged("Rows");
            }
        }

        private int _firstColumn = 0;



        public int FirstColumn
        {
            get => _firstColumn;
            set
            {
                _firstColumn = value;
                OnPropertyChanged("FirstColumn");
            }
        }




        public SelectionView View;

        public ICommand LoadedCommand { get; set; }

        public ICommand UnloadedCommand { get; set; }

        public ICommand ItemSelectedCommand { get; set; }




        /// <summary>
        /// UnLoaded calls this with null and discards the NavigationDataTemplate it returns.
        /// </summary>
        public Func<List<Object>, NavigationDataTemplate> ReturnFunc { get; set; }

        public object Result { get; set; }

        /// <summary>
        /// Loaded sets this to true, and an item selection or UnLoaded sets it to false.
        /// </summary>
        public bool IsActive { get; set; }

        private IEnumerable<object> _itemsSource;

        private DataTemplate _firstColumnControlTemplate;

        public DataTemplate FirstColumnControlTemplate
        {
            get => _firstColumnControlTemplate;
            set
            {
                _firstColumnControlTemplate = value;
                OnPropertyChanged("FirstColumnControlTemplate");
            }
        }

        public IEnumerable<object> ItemsSource
        {
            get => _itemsSource;
            set
            {
                _itemsSource = value;
                OnPropertyChanged("ItemsSource");
            }
        }

        public string SelectionName { get; set; }


        /// <summary>
        /// Rebuilds the paged view from the first page. For example, 4 columns by 4 rows gives 16
        /// items per page, so 35 items make 3 pages. A null ItemsSource counts as zero items. An
        /// exception here is shown to the user.
        /// </summary>
        private void InitializeViewList()
        {
            try
            {
                // A new CollectionViewSource is built on each load, so the page filter is attached
                // once to each new source.
                ViewList = new CollectionViewSource { Source = ItemsSource };
                CurrentPage = 1;
                ItemPerPage = Columns * Rows;
                TotalPages = CalculateTotalPages(ItemsSource?.Count() ?? 0);
                NextPageCommand.CanExecute(null);
                ViewList.Filter += View_Filter;

            }
            catch (Exception ex)
            {
                _dialogService.ShowMessage(ex.Message);
            }
        }
    }
}
