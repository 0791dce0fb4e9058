/*
 * Declares listing, fetching the latest, saving and deleting communication history entries.
 */
using Client.VALNENEX;
using Client.VALNENEX.Interface;

namespace Client.Infrastructure.Interfaces.Repositories;

public interface IComunicacoesHistRepository : IRepository<ComunicacoesHist>
{
    Task ExcluirHistoricoAsync(ComunicacoesHist hist);
    Task<IList<ComunicacoesHist>> GetComunicacoesHistDTOAsync();
    Task<ComunicacoesHist> GetUltimaComunicacaoHistDTOAsync();
    Task SalvarAsync(ComunicacoesHist comunicacoesHist);
}
