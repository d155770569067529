/*
 * Repository for ProductionOrderOperation rows keyed by int; its data access comes from the
 * generic Repository base, which receives the same ProductionDbContext kept in the field.
 */
using Lorvomex.MF.Reports.Data.DbContext;
using Lorvomex.MF.Reports.Entities;
using Lorvomex.MF.Reports.Interface.IRepository;
using Lorvomex.MF.Reports.Repository.Base;

namespace Lorvomex.MF.Reports.Repository
{
    public class ProductionOrderOperationRepository : Repository<ProductionOrderOperation, int>, IProductionOrderOperationRepository
    {
        private readonly ProductionDbContext _context;

        public ProductionOrderOperationRepository(ProductionDbContext context) : base(context)
        {
            _context = context;
        }
    }
}
