/*
 * Click handlers for buttons in shared templates; each one forwards to a view model taken from the
 * service container.
 */
using System.Windows;
using CommunityToolkit.Mvvm.DependencyInjection;
using Lorvomex.MF.Reports.Views.ViewModels.Inventory;
using Lorvomex.MF.Reports.Views.ViewModels.Operation;

namespace Lorvomex.MF.Reports.Views.Resources
{
    /// <summary>
    /// Templates other screens show, whose buttons act on the screen that asked for them.
    /// </summary>
    public partial class Templates : ResourceDictionary
    {
        public Templates()
        {
            InitializeComponent();
        }

        private void ShowNoteKeyboard_OnClick(object sender, RoutedEventArgs e)
        {
            // GetService gives null when the view model is not registered, and the click then does
            // nothing.
            Ioc.Default.GetService<SummaryViewModel>()?.ShowKeyboardForNoteCommand.Execute(null);
        }

        private void PrinterOption_OnClick(object sender, RoutedEventArgs e)
        {
            // The clicked element's DataContext is passed on as the chosen printer option.
            Ioc.Default.GetService<IncomeInventoryViewModel>()?.PrinterSelectedCommand.Execute(((FrameworkElement)sender).DataContext);
        }
    }
}
