using Lorvomex.MF.Reports.Data.DbContext;
using Lorvomex.MF.Reports.Interface.IData;
using Lorvomex.MF.Reports.Interface.IRepository;

namespace Lorvomex.MF.Reports.Repository
{
    /// <summary>
    /// The repositories of the production database. Each one is handed out over a new context,
    /// so it works on the company database chosen at the time of the call.
    /// </summary>
    public class UnitOfWork : IUnitOfWork
    {
        public IProductionInventoryRepository ProductionInventories => new ProductionInventoryRepository(new ProductionDbContext());
        public IProductionOrderOperationRepository ProductionOrderOperations => new ProductionOrderOperationRepository(new ProductionDbContext());
        public IProductionOrderRepository ProductionOrders => new ProductionOrderRepository(new ProductionDbContext());
        public IProductionOrderTrashRepository ProductionOrderTrashes => new ProductionOrderTrashRepository(new ProductionDbContext());
        public IProductionReceiptRepository ProductionReceipts => new ProductionReceiptRepository(new ProductionDbContext());
        public IProductionSiteRepository ProductionSites => new ProductionSiteRepository(new ProductionDbContext());
    }
}
