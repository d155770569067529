using Sage.PL.Reports.Services.Interfaces.Views;

namespace Sage.PL.Reports.Services.Services.Views
{
    /// <summary>
    /// A 4:3 panel (1024x768): 12 items a page, the screen being narrower.
    /// </summary>
    public class ViewManager4x3 : IViewManager
    {
        public int ItemsPerPage => 12;
    }
}
