/*
 * Gives navigating code one template property for each screen it switches to directly; each is a
 * NavigationDataTemplate the shell can show as its SelectedView.
 */
using Lorvomex.MF.Reports.Common.Navigation;

namespace Lorvomex.MF.Reports.Interface.ILocator
{
    /// <summary>
    /// The screens the code navigates to by template.
    /// </summary>
    public interface IViewsLocator
    {
        NavigationDataTemplate Main { get; }
        NavigationDataTemplate SelectionView { get; }
        NavigationDataTemplate Documentation { get; }
        NavigationDataTemplate InventoryIncome { get; }
        NavigationDataTemplate InventoryTrash { get; }
        NavigationDataTemplate IncomeInventoryDCOD { get; }
    }
}
