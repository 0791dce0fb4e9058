/*
 * Declares create, fetch by id or by requisition, and delete-by-id operations for card payment
 * data.
 */
using Client.VALNENEX;
using Client.VALNENEX.Interface;

namespace Client.Infrastructure.Interfaces.Repositories;

public interface IDadosPagamentoCartaoRepository : IRepository<DadosPagamentoCartao>
{
    /// <summary>
    /// Returns the stored entity, so callers can use the values it holds after creation.
    /// </summary>
    Task<DadosPagamentoCartao> CreateAsync(DadosPagamentoCartao dadosPagamentoCartao);
    Task DeleteByIdAsync(long id);
    Task<DadosPagamentoCartao> GetByIdAsync(long idDadosPagamentoCartao);
    Task<DadosPagamentoCartao> GetByRequisicaoAsync(long id);
}
