namespace Lorvomex.MF.Reports.Interface.IRepository
{
    using System;
    using System.Linq.Expressions;

    /// <summary>
    /// Reads entities of one table by key or predicate.
    /// </summary>
    public interface IRepositoryReadonly<TEntity, in TKey> where TEntity : class
    {
        /// <summary>
        /// The entity with this key, or null when there is none.
        /// </summary>
        TEntity Get(TKey id);

        bool Any(Expression<Func<TEntity, bool>> predicate);
    }

    /// <summary>
    /// Repository of a table the panel may write to.
    /// </summary>
    public interface IRepository<TEntity, in TKey> : IRepositoryReadonly<TEntity, TKey> where TEntity : class
    {
    }
}
