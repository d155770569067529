using Sage.PL.Reports.Services.Interfaces.Views;

namespace Sage.PL.Reports.Services.Services.Views
{
    /// <summary>
    /// A 16:9 panel (1360x768): 15 items a page.
    /// </summary>
    public class ViewManger16x9 : IViewManager
    {
        public int ItemsPerPage => 15;
    }
}
