/*
 * Maps each navigation target to a resource key and reads its template from the application's
 * resources.
 */
using System.Windows;
using Lorvomex.MF.Reports.Common.Navigation;
using Lorvomex.MF.Reports.Interface.ILocator;

namespace Lorvomex.MF.Reports.Core.Services
{
    /// <summary>
    /// The screens the code navigates to by template, read from the application's resources.
    /// </summary>
    public class ViewsLocator : IViewsLocator
    {
        public NavigationDataTemplate Main => Find("MainView");
        public NavigationDataTemplate SelectionView => Find("SelectionView");
        public NavigationDataTemplate Documentation => Find("DocumentationView");
        public NavigationDataTemplate InventoryIncome => Find("InventoryIncomeView");
        public NavigationDataTemplate InventoryTrash => Find("InventoryTrashView");
        public NavigationDataTemplate IncomeInventoryDCOD => Find("IncomeInventoryView");

        /// <summary>
        /// Looked up on every read and never cached; a missing key, or a resource of another type,
        /// gives null.
        /// </summary>
        private static NavigationDataTemplate Find(string key) => Application.Current.Resources[key] as NavigationDataTemplate;
    }
}
