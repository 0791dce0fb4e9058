/*
 * Generic data access for one entity type over a shared ClientCoreDBContext, where writes save at
 * once and most reads use AsNoTracking. Objects read here are detached, so their changes reach the
 * database only through UpdateAsync. Raw or interpolated SQL can be run against the set or the
 * database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Client.VALNENEX.Context;
using Client.VALNENEX.Interface;
using Microsoft.EntityFrameworkCore;

namespace Client.VALNENEX.DataBaseRepository;

public class Repository<TEntity>: IRepository<TEntity> where TEntity: class
{
    private readonly ClientCoreDBContext _context;

    public Repository(ClientCoreDBContext context)
    {
        _context = context;
    }

    /// <summary>
    /// SaveChangesAsync runs before returning, so any store-generated key is already set on the
    /// returned instance.
    /// </summary>
    public async Task<TEntity> AddAsync(TEntity entity)
    {
        await _context.Set<TEntity>().AddAsync(entity);
        await _context.SaveChangesAsync();
        return entity;
    }

    public async Task<TEntity> DeleteAsync(int id)
    {
        // FindAsync looks up by primary key and checks entities the context already tracks before
        // querying.
        var model = await _context.Set<TEntity>().FindAsync(id);
        _context.Set<TEntity>().Remove(model);
        await _context.SaveChangesAsync();
        return model;
    }

    /// <summary>
    /// The filter runs in the database; the matching rows are then removed in one save.
    /// </summary>
    public async Task DeleteAsync(Expression<Func<TEntity,bool>> predicate)
    {
        // ToList loads every match first, so the set is not changed while its query is still being
        // read.
        _context.Set<TEntity>().Where(predicate).ToList().ForEach(del => _context.Set<TEntity>().Remove(del));
        await _context.SaveChangesAsync();
    }

    public IQueryable<TEntity> FindQuery()
    {
        // Unlike the other reads, this query is tracked and deferred, and it runs only when the
        // caller enumerates it.
        return _context.Set<TEntity>().AsQueryable();
    }

    public async Task<TEntity> FirstAsync()
    {
        // Throws when the table is empty, where FirstOrDefaultAsync returns null instead.
        return await _context.Set<TEntity>().AsNoTracking().FirstAsync();
    }

    public async Task<TEntity> FirstOrDefaultAsync()
    {
        return await _context.Set<TEntity>().AsNoTracking().FirstOrDefaultAsync();
    }

    public async Task<TEntity> FirstOrDefaultAsync(Expression<Func<TEntity, bool>> predicate)
    {
        return await _context.Set<TEntity>().AsNoTracking().FirstOrDefaultAsync(predicate);
    }

    public async Task<IEnumerable<TEntity>> GetAllAsync()
    {
        return await _context.Set<TEntity>().AsNoTracking().ToListAsync();
    }

    public async Task<IEnumerable<TEntity>> SearchListAsync(Expression<Func<TEntity, bool>> predicate)
    {
        return await _context.Set<TEntity>().AsNoTracking().Where(predicate).ToListAsync();
    }

    public virtual async Task UpdateAsync(TEntity entity)
    {
        // Clearing first detaches every tracked entity, so attaching this instance can't clash
        // with another tracked copy of the same key. It also drops any unsaved changes pending in
        // the shared context. Modified state then writes every column.
        _context.ChangeTracker.Clear();
        _context.Set<TEntity>().Entry(entity).State = EntityState.Modified;
        await _context.SaveChangesAsync();
    }

    public async Task<IEnumerable<TEntity>> FromSqlAsync(string sql, params object[] parameters)
    {
        return await _context.Set<TEntity>().FromSqlRaw(sql, parameters).AsNoTracking().ToListAsync();
    }

    public async Task<int> ExecuteSqlAsync(string sql, params object[] parameters)
    {
        // Returns the number of rows the statement affected.
        return await _context.Database.ExecuteSqlRawAsync(sql, parameters);
    }

    public async Task<IEnumerable<TEntity>> FromSqlInterpolatedAsync(FormattableString sql)
    {
        // Each interpolation hole becomes a database parameter, not text spliced into the SQL.
        return await _context.Set<TEntity>().FromSqlInterpolated(sql).AsNoTracking().ToListAsync();
    }

    public async Task<int> ExecuteSqlInterpolatedAsync(FormattableString sql)
    {
        return await _context.Database.ExecuteSqlInterpolatedAsync(sql);
    }
}
