namespace Lorvomex.MF.Reports.Models.Operation
{
    using System;
    using CommunityToolkit.Mvvm.ComponentModel;

    /// <summary>
    /// A reported job of an order operation (MF.ProductionOrderJob) with its good and scrap
    /// quantities; the order history lists these.
    /// </summary>
    public class FinishedJob : ObservableObject
    {
        private string _comments;

        public int Id { get; set; }
        public int? OrderID { get; set; }
        public int? OperationID { get; set; }
        public string OperationName { get; set; }
        public int? WorkerID { get; set; }
        public string UserName { get; set; }
        public int? MachineID { get; set; }
        public string MachineName { get; set; }
        public DateTime? DateStart { get; set; }
        public DateTime? DateEnd { get; set; }
        public DateTime? OperationDate { get; set; }
        public decimal? QTYMaked { get; set; }
        public decimal? QTYRotten { get; set; }
        public decimal WorkHours { get; set; }
        public bool OperationCompleted { get; set; }

        /// <summary>
        /// The notes added to the job, each followed by a line break.
        /// </summary>
        public string Comments { get => _comments; set => SetProperty(ref _comments, value); }

        /// <summary>
        /// The note last typed on the keyboard for this job in this session; not stored apart.
        /// </summary>
        public string LastNote { get; set; }
    }
}
