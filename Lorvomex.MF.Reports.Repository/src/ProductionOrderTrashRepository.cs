/*
 * Repository for ProductionOrderTrash rows keyed by int. Its data access is inherited from the
 * generic Repository base, which is built on the injected ProductionDbContext.
 */
using Lorvomex.MF.Reports.Data.DbContext;
using Lorvomex.MF.Reports.Entities;
using Lorvomex.MF.Reports.Interface.IRepository;
using Lorvomex.MF.Reports.Repository.Base;

namespace Lorvomex.MF.Reports.Repository
{
    public class ProductionOrderTrashRepository : Repository<ProductionOrderTrash, int>, IProductionOrderTrashRepository
    {
        private readonly ProductionDbContext _context;

        public ProductionOrderTrashRepository(ProductionDbContext context) : base(context)
        {
            _context = context;
        }
    }
}
