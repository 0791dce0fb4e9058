/*
 * Creates, deletes and looks up DadosPagamentoCartao rows through the base repository, either by
 * their own id or by the integrator request id.
 */
using Client.VALNENEX;
using Client.VALNENEX.Context;
using Client.VALNENEX.DataBaseRepository;
using Client.Infrastructure.Interfaces.Repositories;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Client.Infrastructure.Repositories
{
    public class DadosPagamentoCartaoRepository : DataRepositoryBase<DadosPagamentoCartao>, IDadosPagamentoCartaoRepository
    {
        public DadosPagamentoCartaoRepository(ClientCoreDBContext context) : base(context)
        {
        }

        public async Task<DadosPagamentoCartao> CreateAsync(DadosPagamentoCartao dadosPagamentoCartao)
        {
            return await AddAsync(dadosPagamentoCartao);
        }

        public async Task DeleteByIdAsync(long id)
        {
            // The long id is narrowed to int for DeleteAsync, so it has to fit the int range.
            await DeleteAsync((int)id);
        }

        public async Task<DadosPagamentoCartao> GetByIdAsync(long idDadosPagamentoCartao)
        {
            return await FirstOrDefaultAsync(d => d.Id_dadosPagamentoCartao == idDadosPagamentoCartao);
        }

        public async Task<DadosPagamentoCartao> GetByRequisicaoAsync(long id)
        {
            // Matches on Id_requisicaoIntegrador, not the row's own key; with no match the result
            // is null, and if several rows match only the first is returned.
            return await FirstOrDefaultAsync(d => d.Id_requisicaoIntegrador == id);
        }

    }
}
