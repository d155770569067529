/*
 * Production order data access on the generic Repository base, with queries that eager-load an
 * order's full graph: operations with machines, machine centers and operations, order type,
 * receipt, plan and plan detail with their demands, additional fields, and product view with item
 * group. Both graph queries repeat one Include chain, so a navigation added to one belongs in the
 * other to keep single and list results alike. Results are untracked, so changing them is not
 * saved through this context.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using Lorvomex.MF.Reports.Data.DbContext;
using Lorvomex.MF.Reports.Entities;
using Lorvomex.MF.Reports.Repository.Base;
using Lorvomex.MF.Reports.Interface.IRepository;

namespace Lorvomex.MF.Reports.Repository
{
    public class ProductionOrderRepository : Repository<ProductionOrder, int>, IProductionOrderRepository
    {
        /// <summary>
        /// The same instance is passed to the base and is used directly by the custom queries
        /// below.
        /// </summary>
        private readonly ProductionDbContext _context;

        public ProductionOrderRepository(ProductionDbContext context) : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// Returns the order whose Id equals id with the whole graph loaded in one query, or null
        /// when none matches.
        /// </summary>
        public ProductionOrder GetOrderWithAllDependencies(int id)
        {
            return _context.ProductionOrders
                .AsNoTracking()
                .Include(x => x.ProductionOrderOperations)
                .Include(x => x.ProductionOrderOperations.Select(c => c.ProductionMachine))
                .Include(x => x.ProductionOrderOperations.Select(c => c.ProductionMachine.MachineCenter))
                .Include(x => x.ProductionOrderType)
                .Include(x => x.ProductionOrderOperations.Select(c => c.ProductionOperation))
                .Include(x => x.ProductionReceipt)
                .Include(x => x.ProductionPlan)
                .Include(x => x.ProductionPlan.PlanDemands)
                .Include(x => x.ProductionPlanDetail)
                .Include(x => x.ProductionPlanDetail.MasterProduct)
                .Include(x => x.ProductionPlanDetail.MasterProduct.PlanDemands)
                .Include(x => x.ProductionPlanDetail.PlanDemands)
                .Include(c => c.AdditionalFields)
                .Include(c => c.AdditionalFields.Select(x => x.AdditionalField))
                .Include(c => c.ProductView)
                .Include(c => c.ProductView.ItemGroup)
                .FirstOrDefault(x => x.Id == id);
        }

        /// <summary>
        /// Uses the same graph as GetOrderWithAllDependencies, filtered by a predicate that EF
        /// translates to SQL. ToList runs the query at once and gives an empty list when nothing
        /// matches.
        /// </summary>
        public IEnumerable<ProductionOrder> GetOrdersWithAllDependencies(Expression<Func<ProductionOrder, bool>> expression)
        {
            return _context.ProductionOrders
                .AsNoTracking()
                .Include(x => x.ProductionOrderOperations)
                .Include(x => x.ProductionOrderOperations.Select(c => c.ProductionMachine))
                .Include(x => x.ProductionOrderOperations.Select(c => c.ProductionMachine.MachineCenter))
                .Include(x => x.ProductionOrderType)
                .Include(x => x.ProductionOrderOperations.Select(c => c.ProductionOperation))
                .Include(x => x.ProductionReceipt)
                .Include(x => x.ProductionPlan)
                .Include(x => x.ProductionPlan.PlanDemands)
                .Include(x => x.ProductionPlanDetail)
                .Include(x => x.ProductionPlanDetail.MasterProduct)
                .Include(x => x.ProductionPlanDetail.MasterProduct.PlanDemands)
                .Include(x => x.ProductionPlanDetail.PlanDemands)
                .Include(c => c.AdditionalFields)
                .Include(c => c.AdditionalFields.Select(x => x.AdditionalField))
                .Include(c => c.ProductView)
                .Include(c => c.ProductView.ItemGroup)
                .Where(expression)
                .ToList();
        }

        /// <summary>
        /// Reads the order without the graph and returns only its status, or null when no order has
        /// orderId.
        /// </summary>
        public int? GetOrderStatus(int orderId)
        {
            return _context.ProductionOrders
                .AsNoTracking()
                .FirstOrDefault(x => x.Id == orderId)?.OrderStatus;
        }
    }
}
