using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Lorvomex.MF.Reports.Common.Navigation;
using Lorvomex.MF.Reports.Models;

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

        /// <summary>
        /// Shows the selection screen with the param's items and waits for the worker's choice:
        /// the chosen object, or null when the worker leaves the screen. The caller goes on from
        /// there; the navigation buttons and the logout stay as the flags say while it is shown.
        /// </summary>
        Task<T> ShowSelectionView<T>(SelectionParam selectionParam, bool navigationButtonsEnabled, bool logoutEnabled);

        /// <summary>
        /// Shows the documentation screen with the attachments of this kind; unless showWhenEmpty,
        /// the worker is told and stays when there are none.
        /// </summary>
        void GoToDocumentation(GetDocumentationFor documentationFor, bool showWhenEmpty);
    }
}
