/*
 * Production site data access on the generic Repository base. Two queries return untracked sites
 * with their KH and SMs navigations loaded, either one site by id or a filtered list.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using Lorvomex.MF.Reports.Data.DbContext;
using Lorvomex.MF.Reports.Entities;
using Lorvomex.MF.Reports.Interface.IRepository;
using Lorvomex.MF.Reports.Repository.Base;

namespace Lorvomex.MF.Reports.Repository
{
    public class ProductionSiteRepository : Repository<ProductionSite, int>, IProductionSiteRepository
    {
        private readonly ProductionDbContext _context;

        public ProductionSiteRepository(ProductionDbContext context) : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// KH and SMs load in the same query, and the result is null when no site has this id.
        /// </summary>
        public ProductionSite GetSiteWithAllDependencies(int id)
        {
            return _context.ProductionSites
                .AsNoTracking()
                .Include(x => x.KH)
                .Include(x => x.SMs)
                .FirstOrDefault(x => x.Id == id);
        }

        /// <summary>
        /// The predicate is applied in the database after the includes. ToList materializes the
        /// result immediately, which is empty when nothing matches.
        /// </summary>
        public IEnumerable<ProductionSite> GetSitesWithAllDependencies(Expression<Func<ProductionSite, bool>> expression)
        {
            return _context.ProductionSites
                .AsNoTracking()
                .Include(x => x.KH)
                .Include(x => x.SMs)
                .Where(expression)
                .ToList();
        }    
    }
}
