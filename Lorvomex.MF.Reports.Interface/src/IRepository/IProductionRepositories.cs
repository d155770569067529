/*
 * Declares one repository per production table, all keyed by int; five extend the writable
 * IRepository base, and inventory extends only the read-only one.
 */
namespace Lorvomex.MF.Reports.Interface.IRepository
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using Lorvomex.MF.Reports.Entities;

    /// <summary>
    /// Inherits just Get and Any.
    /// </summary>
    public interface IProductionInventoryRepository : IRepositoryReadonly<ProductionInventory, int>
    {
    }

    public interface IProductionOrderOperationRepository : IRepository<ProductionOrderOperation, int>
    {
    }

    public interface IProductionOrderRepository : IRepository<ProductionOrder, int>
    {
        ProductionOrder GetOrderWithAllDependencies(int id);
        /// <summary>
        /// Takes an expression tree, so the filter can be handed to a query provider, unlike a
        /// compiled delegate.
        /// </summary>
        IEnumerable<ProductionOrder> GetOrdersWithAllDependencies(Expression<Func<ProductionOrder, bool>> expression);
        /// <summary>
        /// Nullable result: no status is told apart from any number.
        /// </summary>
        int? GetOrderStatus(int orderId);
    }

    public interface IProductionOrderTrashRepository : IRepository<ProductionOrderTrash, int>
    {
    }

    public interface IProductionReceiptRepository : IRepository<ProductionReceipt, int>
    {
    }

    public interface IProductionSiteRepository : IRepository<ProductionSite, int>
    {
        ProductionSite GetSiteWithAllDependencies(int id);
        IEnumerable<ProductionSite> GetSitesWithAllDependencies(Expression<Func<ProductionSite, bool>> expression);
    }
}
