namespace Lorvomex.MF.Reports.Interface.IServices
{
    using System;
    using Lorvomex.MF.Reports.Models.Operation;

    public interface IReportServices
    {
        /// <summary>
        /// The good quantity reported so far on the order operation.
        /// </summary>
        decimal GetMakedQuantity(int orderId, int orderOperationId);

        /// <summary>
        /// Starts the selected operation for the selected worker on the selected machine; the
        /// started job, or null when it could not be started.
        /// </summary>
        StartedJob TryStartOperation();

        /// <summary>
        /// Reports the selected worker's started job with its good and scrap quantities, stopping
        /// it or, with finish, completing it; (ok, the message).
        /// </summary>
        Tuple<bool, string> StopOperation(bool finish, double good, double scrap);
    }
}
