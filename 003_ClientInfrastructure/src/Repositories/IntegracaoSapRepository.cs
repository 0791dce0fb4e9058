/*
 * Thin repository over IntegracaoSap records that forwards each operation to DataRepositoryBase.
 * Deletion goes through a predicate on id_SAP, and SalvarIntegracaoSapAsync hands back the entity
 * that AddAsync returns.
 */
using Client.VALNENEX;
using Client.VALNENEX.Context;
using Client.VALNENEX.DataBaseRepository;
using Client.Infrastructure.Interfaces.Repositories;

namespace Client.Infrastructure.Repositories
{
    public class IntegracaoSapRepository : DataRepositoryBase<IntegracaoSap>, IIntegracaoSapRepository
    {
        public IntegracaoSapRepository(ClientCoreDBContext context) : base(context)
        {
        }

        public async Task AtualizarIntegracaoSapAsync(IntegracaoSap integracaoSAP)
        {
            await UpdateAsync(integracaoSAP);
        }

        public async Task ExcluirIntegracaoSapByIdSapAsync(int idSap)
        {
            // Rows are matched on the id_SAP column through a predicate, not by passing a key to
            // DeleteAsync.
            await base.DeleteAsync(predicate => predicate.id_SAP == idSap);
        }

        public IQueryable<IntegracaoSap> GetIntegracaoSAP()
        {
            var query = FindQuery();

            return query;
        }

        public async Task<IntegracaoSap> SalvarIntegracaoSapAsync(IntegracaoSap integracaoSAP)
        {
            var result = await AddAsync(integracaoSAP);
            return result;
        }
    }
}
