namespace Lorvomex.MF.Reports.Interface.IServices
{
    using System;
    using System.Collections.Generic;
    using Lorvomex.MF.Reports.Models.Machine;
    using Lorvomex.MF.Reports.Models.Operation;
    using Lorvomex.MF.Reports.Models.Order;

    public interface IJobService
    {
        /// <summary>
        /// Sets the OperationState of each MergedMachines among the items from the jobs of the
        /// order operation on its machine; other items are skipped.
        /// </summary>
        void GetJobStatesOnMachinesInOperation(int userId, int orderOperationId, IEnumerable<object> machines);

        /// <summary>
        /// Whether the order operation has predecessors, and their order operation ids.
        /// </summary>
        Tuple<bool, List<int>> HasOperationPrecedesor(int orderOperationId);

        bool IsOperationFinished(int orderOperationId);
        ICollection<FinishedJob> CheckOrderHistory(Order order);
        ICollection<OperationListView> GetUserOperationListView(int userId);
        ICollection<OperationListView> FiltrOperations(ICollection<OperationListView> operations);
        string GetStateOperationInfo(int orderOperationId, int userId, int plannedJobId);

        /// <summary>
        /// The planned job with its operation and order; null when it is not the user's any more
        /// or was cancelled.
        /// </summary>
        PlannedJob GetUserOperationByPlannedJobId(int plannedJobId, int userId);

        /// <summary>
        /// Marks a stopped planned job completed.
        /// </summary>
        bool CheckIsCompleted(int jobId);

        Machine GetMachineById(int machineId);
        StartedJob GetStartedJobWithWithFinshedJobAndPlanedJobById(int startedJobId);

        /// <summary>
        /// The finished job of the selected worker's started job.
        /// </summary>
        FinishedJob GetFinishedJob();

        /// <summary>
        /// Adds the text as a note of the selected worker's finished job.
        /// </summary>
        bool AddNote(string note);
    }
}
