/*
 * Declares an asynchronous repository contract for a reference-type entity. It covers reads (first
 * row, filtered first row, all rows, filtered lists) and writes (add, update, delete by int id or
 * by predicate). It also offers raw SQL in two forms, positional parameter arrays or a
 * FormattableString, plus FindQuery for composing custom LINQ queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Client.VALNENEX.Interface
{
    public interface IRepository<TEntity> where TEntity : class
    {

        Task<TEntity> FirstAsync();
        Task<TEntity> FirstOrDefaultAsync();
        Task<TEntity> FirstOrDefaultAsync(Expression<Func<TEntity, bool>> predicate);
        Task<IEnumerable<TEntity>> GetAllAsync();
        Task<TEntity> AddAsync(TEntity entity);
        Task<IEnumerable<TEntity>> SearchListAsync(Expression<Func<TEntity, bool>> predicate);
        Task UpdateAsync(TEntity entity);
        Task<TEntity> DeleteAsync(int id);
        Task DeleteAsync(Expression<Func<TEntity, bool>> predicate);
        Task<IEnumerable<TEntity>> FromSqlAsync(string sql, params object[] parameters);
        Task<int> ExecuteSqlAsync(string sql, params object[] parameters);
        Task<IEnumerable<TEntity>> FromSqlInterpolatedAsync(FormattableString sql);
        Task<int> ExecuteSqlInterpolatedAsync(FormattableString sql);

        IQueryable<TEntity> FindQuery();

    }
}
