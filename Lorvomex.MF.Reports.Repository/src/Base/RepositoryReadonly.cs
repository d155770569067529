/*
 * Gives generic read access to one entity set of the production database: lookup by key and an
 * existence test by predicate, both run against the DbSet taken from the context passed in.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using Lorvomex.MF.Reports.Data.DbContext;
using Lorvomex.MF.Reports.Interface.IRepository;

namespace Lorvomex.MF.Reports.Repository.Base
{
    /// <summary>
    /// Reads one table of the production database through the shared context.
    /// </summary>
    public class RepositoryReadonly<TEntity, TKey> : IRepositoryReadonly<TEntity, TKey> where TEntity : class
    {
        protected readonly DbSet<TEntity> Entities;

        public RepositoryReadonly(ProductionDbContext context)
        {
            Entities = context.Set<TEntity>();
        }

        public TEntity Get(TKey id)
        {
            // Find returns an entity the context already tracks without querying, else queries by
            // key; null when nothing matches.
            return Entities.Find(id);
        }

        public bool Any(Expression<Func<TEntity, bool>> predicate)
        {
            return Entities.Any(predicate);
        }
    }
}
