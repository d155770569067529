namespace Lorvomex.MF.Reports.Models.User
{
    using System.Collections.Generic;
    using CommunityToolkit.Mvvm.ComponentModel;
    using Lorvomex.MF.Reports.Models.Operation;

    /// <summary>
    /// A shop-floor worker (MF.ProductionWorker) and the ERP user documents are written for.
    /// </summary>
    public class User : ObservableObject
    {
        private StartedJob _startedJob;

        public int ID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public int? ERPUserID { get; set; }

        /// <summary>
        /// The job the worker started last, with its finished job once reported.
        /// </summary>
        public StartedJob StartedJob { get => _startedJob; set => SetProperty(ref _startedJob, value); }

        /// <summary>
        /// The worker's own operations as last loaded.
        /// </summary>
        public List<OperationListView> UserOperations { get; set; } = new List<OperationListView>();
    }
}
