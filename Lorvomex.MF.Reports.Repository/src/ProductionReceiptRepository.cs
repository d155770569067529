/*
 * Repository for ProductionReceipt rows keyed by int. Its data access is inherited from the
 * generic Repository base, which is built on the injected ProductionDbContext.
 */
using Lorvomex.MF.Reports.Data.DbContext;
using Lorvomex.MF.Reports.Entities;
using Lorvomex.MF.Reports.Interface.IRepository;
using Lorvomex.MF.Reports.Repository.Base;

namespace Lorvomex.MF.Reports.Repository
{
    public class ProductionReceiptRepository : Repository<ProductionReceipt, int>, IProductionReceiptRepository
    {
        private readonly ProductionDbContext _context;

        public ProductionReceiptRepository(ProductionDbContext context) : base(context)
        {
            _context = context;
        }
    }
}
