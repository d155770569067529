/*
 * Drives the login screen: loading clears the password state, disables the shell's navigation
 * buttons and fetches users when the selected database has a connection, and unloading enables the
 * buttons again. Logging in needs a selected database and user, then asks the login service;
 * success switches to the main view and applies the taskbar setting, while failure sets the
 * incorrect-password flag and shows the service's message. Changing the database reconfigures
 * ConnectorERP, reloads the users and starts a separate thread for UseHMF. The shell view model is
 * resolved from Ioc.Default at each use, so the container must be configured before these commands
 * run.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Sage.PL.Reports.Keyboard.Interfaces;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Core;
using Lorvomex.MF.Reports.Interface.IDialogBox;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.ILocator;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Interface.IViewModel;
using Lorvomex.MF.Reports.Models.User;
using Lorvomex.MF.Reports.Views.Views.Login;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Input;

namespace Lorvomex.MF.Reports.Views.ViewModels.Login
{
    public class LoginViewModel : ObservableObject
    {
        private readonly INavigationService _navigationService;
        private readonly IDialogService _dialogService;
        private readonly IViewsLocator _views;
        private readonly ISettingsService _settingsService;
        public LoginView View;


        private ObservableCollection<User> _users;
        /// <summary>
        /// Set true only after a failed login; cleared on each load and on a successful login.
        /// </summary>
        private bool _inCorrectionPassword;

        public ILoginService LoginService { get; }
        public IDatabaseRepository DatabaseRepository { get; }
        public IUserRepository UserRepository { get; }
        public ILanguageManager LanguageManager { get; }
        

        /// <summary>
        /// Starts empty and is reset to empty on load and whenever the selected user changes.
        /// </summary>
        private string _password = string.Empty;

        public LoginViewModel(ILoginService loginService, IDatabaseRepository databaseRepository, IUserRepository userRepository, IKeyboardServices keyboardServices, INavigationService navigationService, IDialogService dialogService, ILanguageManager languageManager, IViewsLocator views, ISettingsService settingsService)
        {
            KeyboardServices = keyboardServices;
            _navigationService = navigationService;
            _dialogService = dialogService;
            _views = views;
            _settingsService = settingsService;
            DatabaseRepository = databaseRepository;
            UserRepository = userRepository;
            LanguageManager = languageManager;
            LoginService = loginService;
            LoadedCommand = new RelayCommand(Loaded);
            UnloadedCommand = new RelayCommand(Unloaded);
            // Takes an object parameter because it receives the raw key event arguments from the
            // view.
            EnterDownCommand = new RelayCommand<object>(EnterDown);
            OpenKeyboardCommand = new RelayCommand(OpenKeyboard);
            UserSelectionChangedCommand = new RelayCommand(UserSelectionChanged);
            LoginButtonCommand = new RelayCommand(Login);
            DatabaseChangedCommand = new RelayCommand(DatabaseChanged);
           
        }


        //Commands
        public ICommand LoadedCommand { get; set; }
        public ICommand UnloadedCommand { get; set; }
        public ICommand EnterDownCommand { get; set; }
        public ICommand OpenKeyboardCommand { get; set; }
        public ICommand UserSelectionChangedCommand { get; set; }
        public ICommand LoginButtonCommand { get; set; }
        public ICommand DatabaseChangedCommand { get; set; }
        public IKeyboardServices KeyboardServices { get; }

        //Variables
        public ObservableCollection<User> Users
        {
            get { return _users; }
            set
            {
                _users = value;
                OnPropertyChanged(nameof(Users));
            }
        }

        public bool InCorrectionPassword
        {
            get { return _inCorrectionPassword; }
            set
            {
                _inCorrectionPassword = value;
                OnPropertyChanged(nameof(InCorrectionPassword));
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        //Private Methods
        public void Loaded()
        {
            // Clears the state from any earlier attempt so returning to the screen starts with no
            // password and no error flag.
            InCorrectionPassword = false;
            Password = string.Empty;
            var shellViewModel = Ioc.Default.GetRequiredService<IShellViewModel>();
            // Navigation stays disabled while the login screen is shown; Unloaded turns it back
            // on.
            shellViewModel.NaviagtionButtonsEnabled = false;
            // If there is no repository, no selected database or no connection, Users keeps its
            // previous value, which is null on the first load.
            if (DatabaseRepository?.SelectedDatabase?.DbConnection != null)
                Users = new ObservableCollection<User>(UserRepository.GetUsers()); 
        }

        private void Unloaded()
        {
            var shellViewModel = Ioc.Default.GetRequiredService<IShellViewModel>();
            shellViewModel.NaviagtionButtonsEnabled = true;
        }

        private void EnterDown(object x)
        {
            // Only the Return key with a user selected triggers a login; other keys, and Return
            // with no user, are ignored, and Login still checks the database itself.
            if (x != null && x is KeyEventArgs arg && arg.Key == Key.Return && UserRepository.SelectedUser != null)
                Login();
        }

        private void OpenKeyboard()
        {
            KeyboardServices.ShowKeyboard();
        }

        private void UserSelectionChanged()
        {
            // Clears the password so text typed for one user is not submitted for another, and
            // closes the on-screen keyboard if it is open.
            Password = string.Empty;
            if (KeyboardServices.IsKeyboardOpen)
                KeyboardServices.CloseKeyboard();
        }

        private void Login()
        {
            // A missing database is reported to the user, whereas a missing user returns below
            // without any message.
            if (DatabaseRepository.SelectedDatabase == null)
            {
                // Falls back to an empty string when the translated text is null.
                _dialogService.ShowMessage(LanguageManager.CommonManager.DatabaseNotSelected ?? "");
                return;
            }

            if (UserRepository.SelectedUser == null) return;
            // Item1 of the result says whether the login succeeded; Item2 holds the message shown
            // when it did not.
            var result = LoginService.Login(UserRepository.SelectedUser, Password);
            if (result.Item1)
            {
                InCorrectionPassword = false;
                _navigationService.SelectedView = _views.Main;
                var shellViewModel = Ioc.Default.GetRequiredService<IShellViewModel>();
                // The flag is the inverse of the setting: if the setting says to show the taskbar,
                // maximizing does not ignore it, and if not, it does.
                shellViewModel.IgnoreTaskBarOnMaximize = !_settingsService.GetSettingShowTaskBar();
            }
            else
            {
                InCorrectionPassword = true;
                _dialogService.ShowMessage(result.Item2);
            }
        }

        private void DatabaseChanged()
        {
            var shellViewModel = Ioc.Default.GetRequiredService<IShellViewModel>();
            // This branch also runs when no database is selected at all: the ERP session is torn
            // down and restarted and the licence is checked again; otherwise the connector takes
            // its connection string from the selected connection.
            if (DatabaseRepository.SelectedDatabase?.DbConnection == null)
            {
                ConnectorERP.DeinitializeSessionPMF();
                ConnectorERP.NewSessionPMF();
                shellViewModel.CheckLicenceForChanngedDatabase();
            }
            else
            {
                ConnectorERP.SetConnecitonStringBySqlConnection(DatabaseRepository.SelectedDatabase.DbConnection);
            }
            // Users are reloaded in both branches so the list matches the newly selected database.
            Users = new ObservableCollection<User>(UserRepository.GetUsers());
            // The integration icon is set to the closed colour before UseHMF starts on its own
            // thread.
            shellViewModel.IntegrationIconBackground = ConnectorERP.IntegrationClosedColor;
            // UseHMF runs on a new thread so the UI thread is not held up; the lambda reads
            // SelectedDatabase when the thread runs, so it gets whatever is selected at that
            // moment, which may be null after the first branch.
            Thread thread = new Thread(() =>
            {
                ConnectorERP.UseHMF(DatabaseRepository.SelectedDatabase);
            });
            thread.Start();
        }
    }
}
