/*
 * Caches the EmissorPrincipal record in memory under ConstsCommon.EmissorPrincipalCacheKey, in
 * front of its table. The read is cache-first and, on a miss, fills the cache from the database.
 * Insert and update each write the database and then cache the object passed in, so a database
 * call that throws leaves the cache unchanged.
 */
using Client.VALNENEX;
using Client.VALNENEX.Context;
using Client.VALNENEX.DataBaseRepository;
using Client.Common;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Infrastructure.Repositories.Helper;
using System;
using System.Threading.Tasks;

namespace Client.Infrastructure.Repositories
{
    public class EmissorPrincipalRepository : DataRepositoryBase<EmissorPrincipal>, IEmissorPrincipalRepository
    {
        private readonly CacheRepositoryHelper<EmissorPrincipal> _cacheHelper;

        public EmissorPrincipalRepository(ClientCoreDBContext context, ICacheInMemory cacheInMemory)
            : base(context)
        {
            _cacheHelper = new CacheRepositoryHelper<EmissorPrincipal>(cacheInMemory);
        }

        public async Task AtualizaEmissorPrincipalAsync(EmissorPrincipal emissorPrincipal)
        {
            await UpdateAsync(emissorPrincipal);
            _cacheHelper.SetEntityInCache(ConstsCommon.EmissorPrincipalCacheKey, emissorPrincipal);
        }

        public async Task<EmissorPrincipal> GetEmissorPrincipalAsync()
        {
            var cacheEmissorPrincipal = _cacheHelper.GetEntityCache(ConstsCommon.EmissorPrincipalCacheKey);
            if (cacheEmissorPrincipal != null) return cacheEmissorPrincipal;

            // On a miss the first row is read and cached, even when the table is empty and the
            // result is null.
            var emissor = await FirstOrDefaultAsync();

            _cacheHelper.SetEntityInCache(ConstsCommon.EmissorPrincipalCacheKey, emissor);
            return emissor;
        }

        public async Task SalvarEmissorPrincipalAsync(EmissorPrincipal emissorPrincipal)
        {
            await AddAsync(emissorPrincipal);
            _cacheHelper.SetEntityInCache(ConstsCommon.EmissorPrincipalCacheKey, emissorPrincipal);
        }
    }

}
