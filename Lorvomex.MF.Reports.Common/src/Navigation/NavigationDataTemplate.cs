using System.Windows;

namespace Lorvomex.MF.Reports.Common.Navigation
{
    /// <summary>
    /// A screen the shell can show: a resource under the view's key holding the view.
    /// </summary>
    public class NavigationDataTemplate : DataTemplate
    {
    }
}
