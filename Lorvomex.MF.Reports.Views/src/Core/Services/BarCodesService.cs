using System.Windows;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Views.Views;

namespace Lorvomex.MF.Reports.Core.Services
{
    /// <summary>
    /// The bar-code scanner types into the shell's hidden scanner box.
    /// </summary>
    public class BarCodesService : IBarCodesService
    {
        /// <summary>
        /// Gives the scanner box the keyboard focus, so the next scan lands there.
        /// </summary>
        public void SetFocus()
        {
            Application.Current.Dispatcher.Invoke(() => (Application.Current.MainWindow as ShellView)?.FocusableElement.Focus());
        }
    }
}
