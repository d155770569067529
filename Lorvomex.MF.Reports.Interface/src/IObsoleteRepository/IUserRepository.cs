namespace Lorvomex.MF.Reports.Interface.IObsoleteRepository
{
    using System;
    using System.Collections.Generic;
    using Lorvomex.MF.Reports.Models.Order;
    using Lorvomex.MF.Reports.Models.User;

    /// <summary>
    /// The workers and the one logged in.
    /// </summary>
    public interface IUserRepository
    {
        User SelectedUser { get; set; }
        List<User> GetUsers();

        /// <summary>
        /// Whether the selected worker's permission row grants what the selector reads (false
        /// without a worker or a row); a refusal is shown to the worker when showMessage is set.
        /// </summary>
        bool IsPermitted<T>(Func<WorkerPermissions, T> selector, bool showMessage = false);

        /// <summary>
        /// Whether the worker's ERP user has rights to the department of the order type; an order
        /// type without a department is open to everyone.
        /// </summary>
        bool IsSelectedErpUserPermittedToOrderType(OrderType orderType);
    }
}
