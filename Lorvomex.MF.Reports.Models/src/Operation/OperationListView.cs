/*
 * Holds one planned job of the worker as a display row. Plain properties carry the order,
 * operation, machine, quantities and dates, fixed once the row is built. The four field-backed
 * properties raise change notification through ObservableObject.SetProperty. The grid or card
 * therefore refreshes when the job's status, completion flag, state text or action button changes
 * afterwards.
 */
namespace Lorvomex.MF.Reports.Models.Operation
{
    using System;
    using CommunityToolkit.Mvvm.ComponentModel;
    using Lorvomex.MF.Reports.Models.Utils;

    /// <summary>
    /// A row of the worker's own operations (one planned job), as the grid and card screens show
    /// it.
    /// </summary>
    public class OperationListView : ObservableObject
    {
        /// <summary>
        /// These are the backing fields of the four notifying properties. Writing a field directly
        /// skips PropertyChanged, and the screen would keep the old value.
        /// </summary>
        private JobStatus _jobStatus;
        private bool _operationCompleted;
        private string _stateOperationInfo;
        private ButtonDescription _buttonDescription;

        /// <summary>
        /// PlannedJobId always has a value, while the order and operation ids may be null.
        /// </summary>
        public int PlannedJobId { get; set; }
        public int? OrderOperationId { get; set; }
        public int? OrderId { get; set; }
        public string OrderDocNumber { get; set; }
        public string OperationName { get; set; }
        public string MachineName { get; set; }
        public string MachineCenterName { get; set; }
        public decimal? QTYPlanned { get; set; }
        public decimal? QTYMaked { get; set; }
        public decimal? QTYRotten { get; set; }
        public DateTime? OperationDate { get; set; }
        public DateTime? DateStart { get; set; }
        public DateTime? DateEnd { get; set; }

        /// <summary>
        /// SetProperty raises PropertyChanged only when the new value differs. Assigning Started
        /// twice notifies once.
        /// </summary>
        public JobStatus JobStatus { get => _jobStatus; set => SetProperty(ref _jobStatus, value); }
        /// <summary>
        /// OperationCompleted is not nullable here, unlike PlannedJob.OperationCompleted, so a null
        /// there must be turned into true or false when a row is built.
        /// </summary>
        public bool OperationCompleted { get => _operationCompleted; set => SetProperty(ref _operationCompleted, value); }
        public string StateOperationInfo { get => _stateOperationInfo; set => SetProperty(ref _stateOperationInfo, value); }
        /// <summary>
        /// Only replacing the whole ButtonDescription notifies. Changing values inside the current
        /// one raises nothing on this row.
        /// </summary>
        public ButtonDescription ButtonDescription { get => _buttonDescription; set => SetProperty(ref _buttonDescription, value); }
    }
}
