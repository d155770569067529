/*
 * Callers reach each production table through one property here, six repositories in all.
 */
namespace Lorvomex.MF.Reports.Interface.IData
{
    using Lorvomex.MF.Reports.Interface.IRepository;

    /// <summary>
    /// The repositories of the production database over one context.
    /// </summary>
    public interface IUnitOfWork
    {
        /// <summary>
        /// Typed as a read-only repository, unlike the other five properties, so only Get and Any
        /// are offered here.
        /// </summary>
        IProductionInventoryRepository ProductionInventories { get; }
        IProductionOrderOperationRepository ProductionOrderOperations { get; }
        IProductionOrderRepository ProductionOrders { get; }
        IProductionOrderTrashRepository ProductionOrderTrashes { get; }
        IProductionReceiptRepository ProductionReceipts { get; }
        IProductionSiteRepository ProductionSites { get; }
    }
}
