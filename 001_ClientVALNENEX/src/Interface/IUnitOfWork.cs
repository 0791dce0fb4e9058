/*
 * Contract for getting a repository for any entity class type.
 */
namespace Client.VALNENEX.Interface;

public interface IUnitOfWork
{
    IRepository<TEntity> GetRepository<TEntity>() where TEntity : class;
}
