using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using Lorvomex.MF.Reports.Models.Operation;

namespace Lorvomex.MF.Reports.Models.Machine
{
    /// <summary>
    /// A machine with the machine center it belongs to (none for a machine outside every center),
    /// the state of the selected operation on it and the tile colour of its center.
    /// </summary>
    public class MergedMachines : ObservableObject, INullViewItem
    {
        private OperationState? _operationState;
        private Brush _brush;

        public Machine Machine { get; set; }
        public MachineCenter MachineCenter { get; set; }
        public OperationState? OperationState { get => _operationState; set => SetProperty(ref _operationState, value); }
        public Brush Brush { get => _brush; set => SetProperty(ref _brush, value); }
    }
}
