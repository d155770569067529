/*
 * Loads machine centers with their machines, and machines with no center, from the production
 * database into plain models. Each load opens and disposes its own context and does no change
 * tracking. GetMachineCenters only returns its list. A caller stores that list through
 * MachineCenters, whose setter rebuilds MergedMachinesCollection as one machine–center pair per
 * machine.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Linq;
using Lorvomex.MF.Reports.Data.DbContext;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Models.Machine;

namespace Lorvomex.MF.Reports.Repository.ObsoleteRepository
{
    /// <summary>
    /// Machine centers and machines of MF.ProductionMachineCenter and MF.ProductionMachine.
    /// </summary>
    public class MachineCenterRepository : IMachineCenterRepository
    {
        private List<MachineCenter> _machineCenters = new List<MachineCenter>();

        public List<MachineCenter> MachineCenters
        {
            get => _machineCenters;
            set
            {
                // A null list is stored as empty, and a center with no machines adds no pairs. A
                // new collection replaces the old one, so anything holding the previous instance
                // keeps the old pairs.
                _machineCenters = value ?? new List<MachineCenter>();
                MergedMachinesCollection = new ObservableCollection<MergedMachines>(_machineCenters
                    .SelectMany(c => c.Machines.Select(m => new MergedMachines { Machine = m, MachineCenter = c })));
            }
        }

        public ObservableCollection<MergedMachines> MergedMachinesCollection { get; set; } = new ObservableCollection<MergedMachines>();

        public MergedMachines SelectedMergedMachines { get; set; }

        public List<MachineCenter> GetMachineCenters()
        {
            using (var context = new ProductionDbContext())
            {
                // Include loads the machines in the same query. ToList ends the database part, so
                // the models are built in memory.
                return context.ProductionMachineCenters.AsNoTracking().Include(c => c.Machines).ToList()
                    .Select(c => new MachineCenter
                    {
                        ID = c.ID,
                        Code = c.Code,
                        Name = c.Name,
                        Machines = c.Machines.Select(m => new Machine { ID = m.ID, Code = m.Code, Name = m.Name }).ToList()
                    })
                    .ToList();
            }
        }

        public IEnumerable<MergedMachines> GetMachinesWithoutMachineCenter()
        {
            using (var context = new ProductionDbContext())
            {
                // These pairs have no center, so their MachineCenter stays null.
                return context.ProductionMachines.AsNoTracking().Where(m => m.MachineCenterID == null).ToList()
                    .Select(m => new MergedMachines { Machine = new Machine { ID = m.ID, Code = m.Code, Name = m.Name } })
                    .ToList();
            }
        }
    }
}
