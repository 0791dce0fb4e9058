/*
 * Hands out a new Repository on each call, all sharing one context, so a save or tracker clear in
 * one reaches all of them.
 */
using Client.VALNENEX.Context;
using Client.VALNENEX.Interface;

namespace Client.VALNENEX.DataBaseRepository;

public class UnitOfWork: IUnitOfWork
{
    private readonly ClientCoreDBContext _context;

    public UnitOfWork(ClientCoreDBContext context)
    {
        _context = context;
    }

    public IRepository<TEntity> GetRepository<TEntity>() where TEntity : class
    {
        return new VALNENEX.DataBaseRepository.Repository<TEntity>(_context);
    }
}
