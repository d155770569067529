namespace Lorvomex.MF.Reports.Interface.IObsoleteRepository
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using Lorvomex.MF.Reports.Models.Machine;

    /// <summary>
    /// The machine centers with their machines, and the machine the worker has chosen.
    /// </summary>
    public interface IMachineCenterRepository
    {
        /// <summary>
        /// Setting the centers makes MergedMachinesCollection one entry for each of their machines.
        /// </summary>
        List<MachineCenter> MachineCenters { get; set; }
        ObservableCollection<MergedMachines> MergedMachinesCollection { get; set; }
        MergedMachines SelectedMergedMachines { get; set; }
        List<MachineCenter> GetMachineCenters();
        IEnumerable<MergedMachines> GetMachinesWithoutMachineCenter();
    }
}
