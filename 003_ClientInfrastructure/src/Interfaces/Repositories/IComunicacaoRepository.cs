/*
 * Declares storage for Comunicacoes records, including saving a token for a URL and updating both
 * the database and a cache.
 */
using Client.VALNENEX;
using Client.VALNENEX.Interface;

namespace Client.Infrastructure.Interfaces.Repositories;

public interface IComunicacaoRepository : IRepository<Comunicacoes>
{
    Task DeleteByIdAsync(long id);
    Task<Comunicacoes> GetLastComunicacaoAsync();
    IQueryable<Comunicacoes> GetQuery();
    Task SaveAsync(Comunicacoes comunicacao);
    Task SaveTokenAsync(string url, string token);
    /// <summary>
    /// Writes one change to both the database and the cache.
    /// </summary>
    Task UpdateInDataBaseAndCacheAsync(Comunicacoes comunicacao);
}
