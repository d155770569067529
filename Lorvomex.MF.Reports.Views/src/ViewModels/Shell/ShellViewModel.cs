/*
 * Holds the main window's shared state, which other screens change through IShellViewModel: the
 * print button's command and enabled flag, the handler for scanned codes, an extra top-bar button,
 * and navigation and logout switches. Scanner input is bound to ScannedCode, and ScanCommand hands
 * it to whatever CodeScannedCommand a screen has set. Logout closes both on-screen keyboards and
 * clears the user, the extra button and the title. It then navigates to LoginView.
 */
using System.Reflection;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Core;
using Lorvomex.MF.Reports.Interface.IDialogBox;
using Lorvomex.MF.Reports.Interface.ILocator;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Interface.IViewModel;
using Lorvomex.MF.Reports.Models.Utils;
using Sage.PL.Reports.Keyboard.Interfaces;

namespace Lorvomex.MF.Reports.Views.ViewModels.Shell
{
    /// <summary>
    /// The main window: top bar, scanner input and the screen shown.
    /// </summary>
    public class ShellViewModel : ObservableObject, IShellViewModel
    {
        private readonly ILoginService _loginService;
        private readonly IDialogService _dialogService;
        private bool _naviagtionButtonsEnabled = true;
        private bool _isLogoutEnabled = true;
        private bool _ignoreTaskBarOnMaximize;
        /// <summary>
        /// Starts as ConnectorERP.IntegrationClosedColor until something sets another colour.
        /// </summary>
        private string _integrationIconBackground = ConnectorERP.IntegrationClosedColor;
        private ButtonDescription _extraButtonOnTopBar;
        /// <summary>
        /// A do-nothing handler by default, so a scan before any screen sets its own is ignored.
        /// </summary>
        private ICommand _codeScannedCommand = new RelayCommand<object>(_ => { });
        /// <summary>
        /// No print command and a disabled button until a screen sets them; DocumentationViewModel
        /// sets and clears both together.
        /// </summary>
        private ICommand _printCommand;
        private bool _isPrinterEnabled;
        private string _scannedCode;

        public ShellViewModel(INavigationService navigationService, ILoginService loginService, IDialogService dialogService,
            IUserRepository userRepository, IKeyboardServices keyboardServices, INumericKeyboardServices numericKeyboardServices,
            ILanguageManager languageManager)
        {
            NavigationService = navigationService;
            LanguageManager = languageManager;
            _loginService = loginService;
            _dialogService = dialogService;
            ScanCommand = new RelayCommand(() =>
            {
                // Read and emptied before the handler runs, so the box is already clear for the
                // next scan whatever the handler does; a null command set by a screen is skipped.
                var code = ScannedCode;
                ScannedCode = string.Empty;
                CodeScannedCommand?.Execute(code);
            });
            LogoutCommand = new RelayCommand(() =>
            {
                // The keyboards close and the user and top-bar extras are cleared before
                // navigating, so the login screen starts with none of the last user's state.
                keyboardServices.CloseKeyboard();
                numericKeyboardServices.Close();
                userRepository.SelectedUser = null;
                ExtraButtonOnTopBar = null;
                NavigationService.Title = string.Empty;
                NavigationService.SetViewCommand.Execute("LoginView");
            });
        }

        /// <summary>
        /// The version of the assembly holding this class.
        /// </summary>
        public string Version { get; } = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        public INavigationService NavigationService { get; }
        public ILanguageManager LanguageManager { get; }
        public ICommand LogoutCommand { get; }

        /// <summary>
        /// What the scanner has typed into the hidden scanner box; Enter hands it to
        /// CodeScannedCommand and empties the box.
        /// </summary>
        public string ScannedCode { get => _scannedCode; set => SetProperty(ref _scannedCode, value); }
        public ICommand ScanCommand { get; }

        public bool NaviagtionButtonsEnabled { get => _naviagtionButtonsEnabled; set => SetProperty(ref _naviagtionButtonsEnabled, value); }
        public bool IsLogoutEnabled { get => _isLogoutEnabled; set => SetProperty(ref _isLogoutEnabled, value); }
        public bool IgnoreTaskBarOnMaximize { get => _ignoreTaskBarOnMaximize; set => SetProperty(ref _ignoreTaskBarOnMaximize, value); }
        public string IntegrationIconBackground { get => _integrationIconBackground; set => SetProperty(ref _integrationIconBackground, value); }
        public ButtonDescription ExtraButtonOnTopBar { get => _extraButtonOnTopBar; set => SetProperty(ref _extraButtonOnTopBar, value); }
        public ICommand CodeScannedCommand { get => _codeScannedCommand; set => SetProperty(ref _codeScannedCommand, value); }
        public ICommand PrintCommand { get => _printCommand; set => SetProperty(ref _printCommand, value); }
        public bool IsPrinterEnabled { get => _isPrinterEnabled; set => SetProperty(ref _isPrinterEnabled, value); }

        /// <summary>
        /// Tells the worker when the chosen company database holds no licence for the panel.
        /// </summary>
        public void CheckLicenceForChanngedDatabase()
        {
            // Only a message; the worker is not logged out here.
            if (!_loginService.IsLicensed())
                _dialogService.ShowMessage(LanguageManager.CommonManager.NoLicence);
        }
    }
}
