namespace Lorvomex.MF.Reports.Interface.IServices
{
    using System;
    using System.Collections.Generic;
    using Lorvomex.MF.Reports.Models;
    using Lorvomex.MF.Reports.Models.Order;
    using Lorvomex.MF.Reports.Models.Trash;

    public interface IOrderService
    {
        /// <summary>
        /// The order with its operations, type, recipe, plan and additional fields; null when
        /// there is no such order.
        /// </summary>
        Order GetOrderWithAllDependencies(int orderId);

        /// <summary>
        /// The order whose number is the given text (trimmed, any letter case), or null.
        /// </summary>
        Order GetOrderByNumber(string docNumber);

        /// <summary>
        /// The orders not finished, by number, with their number, product and due date only.
        /// </summary>
        List<Order> GetOrdersToSelect();

        /// <summary>
        /// (true, "") while the order can still be worked on, else (false, the reason).
        /// </summary>
        Tuple<bool, string> CheckOrderStatus(int orderId);

        bool ChangeDueDate(int orderId, DateTime? dueDate);
        int? GetOrderStatus(int orderId);
        bool ChangeOrderStatus(int orderId, OrderStatus orderStatus);

        /// <summary>
        /// (true, the reason) when the order has no receipt document of its product, so it may
        /// not be finished.
        /// </summary>
        Tuple<bool, string> CheckIncomDocExists(int orderId);

        /// <summary>
        /// (true, the reason) when a job of the order is started and not yet reported, so it may
        /// not be finished.
        /// </summary>
        Tuple<bool, string> CheckFinishedStartedJobExist(int orderId);

        /// <summary>
        /// Reads the order's planned quantity and its received quantity into the order.
        /// </summary>
        void SetQtyProduced(Order order);

        IEnumerable<Trash> GetOrderTrashes(int orderId);
    }
}
