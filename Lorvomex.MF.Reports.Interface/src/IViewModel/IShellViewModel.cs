/*
 * Gives the main window's view everything it binds to: version text, navigation, enabled flags for
 * the navigation, logout and print controls, the integration icon background, an optional extra
 * top-bar button, and the commands for scanned codes, printing and logout.
 */
using System.Windows.Input;
using Lorvomex.MF.Reports.Interface.ILocator;
using Lorvomex.MF.Reports.Models.Utils;

namespace Lorvomex.MF.Reports.Interface.IViewModel
{
    /// <summary>
    /// The main window: top bar, scanner input and the screen shown.
    /// </summary>
    public interface IShellViewModel
    {
        /// <summary>
        /// Version, NavigationService and LogoutCommand have getters only, so a binding or caller
        /// can read them but cannot replace them through this interface.
        /// </summary>
        string Version { get; }
        INavigationService NavigationService { get; }
        bool NaviagtionButtonsEnabled { get; set; }
        bool IsLogoutEnabled { get; set; }
        bool IgnoreTaskBarOnMaximize { get; set; }
        string IntegrationIconBackground { get; set; }
        ButtonDescription ExtraButtonOnTopBar { get; set; }
        ICommand CodeScannedCommand { get; set; }
        ICommand PrintCommand { get; set; }
        bool IsPrinterEnabled { get; set; }
        ICommand LogoutCommand { get; }
        void CheckLicenceForChanngedDatabase();
    }
}
