using Client.VALNENEX.Context;

namespace Client.VALNENEX.DataBaseRepository;

/// <summary>
/// Base of the typed repositories: the generic Repository operations, which they extend or override.
/// </summary>
public abstract class DataRepositoryBase<TEntity>(ClientCoreDBContext context) : Repository<TEntity>(context) where TEntity : class
{
}
