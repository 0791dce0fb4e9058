/*
 * Declares storage for HistoricoJson records: lookup by protocol, listing, updating and deletion,
 * plus adding JsonTable rows.
 */
using Client.VALNENEX;
using Client.VALNENEX.Interface;

namespace Client.Infrastructure.Interfaces.Repositories;

public interface IHistoricoJsonRepository : IRepository<HistoricoJson>
{
    Task AddJsonTableAsync(JsonTable jsonTable);
    Task ExcluirHistoricoAsync(HistoricoJson historicoJson);
    Task<IList<HistoricoJson>> GetByProtocoloAsync(string protocolo);
    /// <summary>
    /// Takes a HistoricoJson and yields a JsonTable; unlike the other members it returns no Task.
    /// </summary>
    JsonTable GetHistoricoJson2JsonAsync(HistoricoJson historicoJson);
    Task<IList<HistoricoJson>> GetHistoricoJsonHistDTOAsync();
    IQueryable<HistoricoJson> GetQuery();
    Task UpdateHistoricoDTOAsync(HistoricoJson historicoJson);
}
