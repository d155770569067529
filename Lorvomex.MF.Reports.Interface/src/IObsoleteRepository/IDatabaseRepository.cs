namespace Lorvomex.MF.Reports.Interface.IObsoleteRepository
{
    using System.Collections.Generic;
    using Lorvomex.MF.Reports.Models;

    /// <summary>
    /// The company databases the panel can work on and the one chosen.
    /// </summary>
    public interface IDatabaseRepository
    {
        List<Database> Databases { get; }
        Database SelectedDatabase { get; set; }
    }
}
