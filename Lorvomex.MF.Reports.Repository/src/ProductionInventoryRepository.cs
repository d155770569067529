/*
 * Read-only repository for ProductionInventory rows keyed by int; all querying comes from the
 * RepositoryReadonly base, which receives the ProductionDbContext given to the constructor.
 */
using Lorvomex.MF.Reports.Data.DbContext;
using Lorvomex.MF.Reports.Entities;
using Lorvomex.MF.Reports.Interface.IRepository;
using Lorvomex.MF.Reports.Repository.Base;

namespace Lorvomex.MF.Reports.Repository
{
    public class ProductionInventoryRepository : RepositoryReadonly<ProductionInventory, int>, IProductionInventoryRepository
    {
        private readonly ProductionDbContext _context;

        public ProductionInventoryRepository(ProductionDbContext context) : base(context)
        {
            _context = context;
        }
    }
}
