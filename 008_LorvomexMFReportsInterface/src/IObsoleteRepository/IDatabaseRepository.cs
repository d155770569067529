namespace Lorvomex.MF.Reports.Interface.IObsoleteRepository
{
    using Lorvomex.MF.Reports.Models;

    /// <summary>
    /// The company databases the panel can work on and the one chosen.
    /// </summary>
    public interface IDatabaseRepository
    {
        Database SelectedDatabase { get; set; }
    }
}
