/*
 * Declares storage for pending reconciliations: lookup by protocol and CNPJ, listing pending ones,
 * saving, updating and deleting.
 */
using Client.VALNENEX.Domains;
using Client.VALNENEX.Interface;

namespace Client.Infrastructure.Interfaces.Repositories;

public interface IConciliacaoPendenteRepository : IRepository<ConciliacaoPendente>
{
    Task AtualizaConciliacaoAsync(ConciliacaoPendente conciliacao);
    Task DeleteConciliacoesForaDoPrazoAsync(int id);
    /// <summary>
    /// Both the protocol and the CNPJ are needed to identify the record.
    /// </summary>
    Task<ConciliacaoPendente> GetConciliacaoPendenteByProtocoloECnpjAsync(string protocolo, string cnpj);
    Task<IEnumerable<ConciliacaoPendente>> GetConciliacoesStatusPendentesAsync();
    IQueryable<ConciliacaoPendente> GetQuery();
    Task SalvarAsync(ConciliacaoPendente conciliacao);
}
