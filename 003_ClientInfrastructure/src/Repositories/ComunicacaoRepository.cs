/*
 * Caches one Comunicacoes record in memory, in front of its database table, under
 * ConstsCommon.ComunicacaoClientCachekEY. Reads check that key first and, on a miss, fall back to
 * the base repository's first row, which they then store. Each write reaches the database first
 * and only then updates the same key, so a database call that throws leaves the cache as it was.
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
using System.Linq;
using System.Threading.Tasks;

namespace Client.Infrastructure.Repositories
{

    public class ComunicacaoRepository : DataRepositoryBase<Comunicacoes>, IComunicacaoRepository
    {
        /// <summary>
        /// Wraps the injected cache for this entity type; every method here uses one key, so only
        /// one record is cached at a time.
        /// </summary>
        private readonly CacheRepositoryHelper<Comunicacoes> _cacheHelper;

        public ComunicacaoRepository(ClientCoreDBContext context, ICacheInMemory cacheInMemory)
            : base(context)
        {
            _cacheHelper = new CacheRepositoryHelper<Comunicacoes>(cacheInMemory);
        }

        public async Task DeleteByIdAsync(long id)
        {
            // The id is narrowed to int for the base DeleteAsync, so it has to fit the int range.
            await DeleteAsync((int)id);

            // Setting the key to null makes the next GetLastComunicacaoAsync see a miss and read
            // from the database, instead of returning the deleted record.
            _cacheHelper.SetEntityInCache(ConstsCommon.ComunicacaoClientCachekEY, null);
        }

        public async Task<Comunicacoes> GetLastComunicacaoAsync()
        {
            var comunicacaoCache = _cacheHelper.GetEntityCache(ConstsCommon.ComunicacaoClientCachekEY);
            if (comunicacaoCache != null) return comunicacaoCache;

            // On a miss the first row is read and cached; when the table is empty that result is
            // null and is still written to the key.
            var comunicacao = await FirstOrDefaultAsync();

            _cacheHelper.SetEntityInCache(ConstsCommon.ComunicacaoClientCachekEY, comunicacao);
            return comunicacao;
        }



        public IQueryable<Comunicacoes> GetQuery()
        {
            return FindQuery();
        }

        public async Task SaveAsync(Comunicacoes comunicacao)
        {
            await AddAsync(comunicacao);

            if (comunicacao != null)
                _cacheHelper.SetEntityInCache(ConstsCommon.ComunicacaoClientCachekEY, comunicacao);
        }

        public async Task SaveTokenAsync(string url, string token)
        {

            // The lookup is by exact URL; with no match the method returns without saving or
            // touching the cache.
            var comunicacao = await FirstOrDefaultAsync(entity => entity.URL == url);
            if (comunicacao == null)
                return;

            comunicacao.token_autenticacao = token;
            // A blank or whitespace token clears DataUltimaAutenticacao; any other token stamps it
            // with local DateTime.Now.
            if (string.IsNullOrWhiteSpace(token))
                comunicacao.DataUltimaAutenticacao = null;
            else
                comunicacao.DataUltimaAutenticacao = DateTime.Now;

            await UpdateAsync(comunicacao);

            _cacheHelper.SetEntityInCache(ConstsCommon.ComunicacaoClientCachekEY, comunicacao);
        }

        public async Task UpdateInDataBaseAndCacheAsync(Comunicacoes comunicacao)
        {
            await UpdateAsync(comunicacao);

            if (comunicacao != null)
                _cacheHelper.SetEntityInCache(ConstsCommon.ComunicacaoClientCachekEY, comunicacao);
        }
    }
}
