namespace Sage.PL.Reports.Services.Interfaces.Views
{
    /// <summary>
    /// The registry of the panel's views. The receipt screen takes it, but nothing is asked of it
    /// yet, so it has no members.
    /// </summary>
    public interface IPmfViewRegistry
    {
    }
}
