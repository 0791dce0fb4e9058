/*
 * Declares saving, updating, deleting by SAP id and querying SAP integration records.
 */
using Client.VALNENEX;
using Client.VALNENEX.Interface;

namespace Client.Infrastructure.Interfaces.Repositories;

public interface IIntegracaoSapRepository : IRepository<IntegracaoSap>
{
    Task AtualizarIntegracaoSapAsync(IntegracaoSap integracaoSAP);
    Task ExcluirIntegracaoSapByIdSapAsync(int idSap);
    IQueryable<IntegracaoSap> GetIntegracaoSAP();
    /// <summary>
    /// Returns the saved entity so callers get its stored state back.
    /// </summary>
    Task<IntegracaoSap> SalvarIntegracaoSapAsync(IntegracaoSap integracaoSAP);
}
