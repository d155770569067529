namespace Sage.PL.Reports.Services.Interfaces.Views
{
    /// <summary>
    /// The layout of the paged stock screens for the panel's screen shape (setting Resolution).
    /// </summary>
    public interface IViewManager
    {
        int ItemsPerPage { get; }
    }
}
