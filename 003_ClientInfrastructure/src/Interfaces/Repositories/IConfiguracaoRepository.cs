/*
 * Declares reading and updating Configuracoes, with separate cache-backed and database-backed
 * variants and a manufacturer lookup.
 */
using Client.VALNENEX;
using Client.VALNENEX.Interface;

namespace Client.Infrastructure.Interfaces.Repositories;

public interface IConfiguracaoRepository : IRepository<Configuracoes>
{
    Task<string> FabricanteAsync();
    Task<Configuracoes> GetConfiguracoesAsync();
    /// <summary>
    /// Reads from the database and also refreshes the cached copy.
    /// </summary>
    Task<Configuracoes> GetConfiguracoesInDataBaseAndUpdateCacheAsync();
    Task<Configuracoes> GetConfiguracoesInDataBase(Configuracoes configuracoes);
    Task UpdateConfiguracoesAsync(Configuracoes configuracoes);
    Task UpdateConfiguracoesInDatabaseAndCacheAsync(Configuracoes configuracoes);
}
