/*
 * Exposes the base repository operations for Excesso rows, taking the database context through a
 * primary constructor.
 */
using Client.VALNENEX;
using Client.VALNENEX.Context;
using Client.VALNENEX.DataBaseRepository;
using Client.Infrastructure.Interfaces.Repositories;

namespace Client.Infrastructure.Repositories
{
    public class ExcessoRepository(ClientCoreDBContext context) : DataRepositoryBase<Excesso>(context), IExcessoRepository
    {
    }
}
