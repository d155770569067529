using Lorvomex.MF.Reports.Data.DbContext;
using Lorvomex.MF.Reports.Interface.IRepository;

namespace Lorvomex.MF.Reports.Repository.Base
{
    /// <summary>
    /// Repository of a table the panel may write to.
    /// </summary>
    public class Repository<TEntity, TKey> : RepositoryReadonly<TEntity, TKey>, IRepository<TEntity, TKey> where TEntity : class
    {
        public Repository(ProductionDbContext context) : base(context)
        {
        }
    }
}
