using System.ComponentModel;
using System.Windows.Input;
using Lorvomex.MF.Reports.Common.Navigation;

namespace Lorvomex.MF.Reports.Interface.ILocator
{
    /// <summary>
    /// Switches the screen the shell shows.
    /// </summary>
    public interface INavigationService : INotifyPropertyChanged
    {
        NavigationDataTemplate SelectedView { get; set; }
        string Title { get; set; }
        bool FromWorkCard { get; set; }

        /// <summary>
        /// Shows the screen given by its resource key or by its template.
        /// </summary>
        ICommand SetViewCommand { get; }

        /// <summary>
        /// Goes back to the previous screen unless a screen sets its own way back.
        /// </summary>
        ICommand ReturnCommand { get; set; }

        ICommand HomeCommand { get; }
    }
}
