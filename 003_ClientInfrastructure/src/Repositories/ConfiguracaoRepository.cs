/*
 * Serves the Configuracoes record through an in-memory cache under
 * ConstsCommon.ConfiguracaoClientCacheKey, in front of the database. GetConfiguracoesAsync and
 * FabricanteAsync both use the cache-first read. GetConfiguracoesInDataBase skips the cache and
 * then refreshes it. Updates write the database before replacing the cached record.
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
    public class ConfiguracaoRepository : DataRepositoryBase<Configuracoes>, IConfiguracaoRepository
    {
        private readonly CacheRepositoryHelper<Configuracoes> _cacheHelper;

        public ConfiguracaoRepository(ClientCoreDBContext context, ICacheInMemory cacheInMemory)
            : base(context)
        {
            _cacheHelper = new CacheRepositoryHelper<Configuracoes>(cacheInMemory);
        }

        public async Task<string> FabricanteAsync()
        {
            var configuracoes = await GetConfiguracoesInDataBaseAndUpdateCacheAsync();
            // Expects a configuration row to exist; NomeFabricante.RetornaNomeFabricante turns its
            // fabricante code into the returned name.
            return NomeFabricante.RetornaNomeFabricante(configuracoes.fabricante);
        }

        public async Task<Configuracoes> GetConfiguracoesAsync()
        {
            var configuracoes = await GetConfiguracoesInDataBaseAndUpdateCacheAsync();
            return configuracoes;
        }

        /// <summary>
        /// Reads the cache first and queries the database only on a miss, then caches whatever the
        /// first row is.
        /// </summary>
        public async Task<Configuracoes> GetConfiguracoesInDataBaseAndUpdateCacheAsync()
        {
            var cachedConfigs = _cacheHelper.GetEntityCache(ConstsCommon.ConfiguracaoClientCacheKey);
            if (cachedConfigs != null) return cachedConfigs;

            var configuracoes = await FirstOrDefaultAsync();

            _cacheHelper.SetEntityInCache(ConstsCommon.ConfiguracaoClientCacheKey, configuracoes);
            return configuracoes;
        }

        public async Task<Configuracoes> GetConfiguracoesInDataBase(Configuracoes configuracoes)
        {
            // The incoming argument is overwritten by the first database row, which then replaces
            // the cached entry whether or not one was there.
            configuracoes = await FirstOrDefaultAsync();
            _cacheHelper.SetEntityInCache(ConstsCommon.ConfiguracaoClientCacheKey, configuracoes);

            return configuracoes;
        }

        public async Task UpdateConfiguracoesAsync(Configuracoes configuracoes)
        {
            await UpdateConfiguracoesInDatabaseAndCacheAsync(configuracoes);
        }

        public async Task UpdateConfiguracoesInDatabaseAndCacheAsync(Configuracoes configuracoes)
        {
            // A null argument returns at once, leaving database and cache untouched.
            if (configuracoes == null) return;

            await UpdateAsync(configuracoes);
            _cacheHelper.SetEntityInCache(ConstsCommon.ConfiguracaoClientCacheKey, configuracoes);
        }
    }
}
