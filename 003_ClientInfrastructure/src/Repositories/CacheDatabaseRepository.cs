/*
 * Exposes the generic base repository operations for CacheDatabase rows, adding no members of its
 * own.
 */
using Client.VALNENEX.Context;
using Client.VALNENEX.DataBaseRepository;
using Client.VALNENEX.Domains;
using Client.Infrastructure.Interfaces.Repositories;
using Microsoft.EntityFrameworkCore;

namespace Client.Infrastructure.Repositories
{
    public class CacheDatabaseRepository : DataRepositoryBase<CacheDatabase>, ICacheDatabaseRepository
    {
        public CacheDatabaseRepository(ClientCoreDBContext context) : base(context) { }
    }
}
