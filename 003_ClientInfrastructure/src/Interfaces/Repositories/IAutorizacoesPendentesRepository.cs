using Client.VALNENEX;
using Client.VALNENEX.Interface;
using Client.VALNENEX.Model;

namespace Client.Infrastructure.Interfaces.Repositories;

/// <summary>
/// Declares repository queries for pending authorizations: lookups, updates, deletion, monitoring
/// counts and contingency listings. Several contingency queries take an idProduto that defaults to
/// 2 when it is omitted.
/// </summary>
public interface IAutorizacoesPendentesRepository : IRepository<AutorizacoesPendentes>
{
    Task AtualizarAutorizacaoAsync(AutorizacoesPendentes autorizacaopendente);
    Task ExcluirAutorizacaoAsync(AutorizacoesPendentes aut);
    Task<IList<AutorizacoesPendentes>> GetAutorizacoesAsync();
    Task<AutorizacoesPendentes> GetAutorizacoesByIdAsync(long idAutorizacao);
    Task<IList<AutorizacoesPendentes>> GetContigenciaOffFiltrosAsync(Filtros filtros, int idProduto = 2);
    Task<int> GetContingenciaMonitoriaAsync();
    /// <summary>
    /// Filters by product, CNPJ and series, a date range given by dataIni and dataFim, and a note
    /// number range given as strings.
    /// </summary>
    Task<IList<AutorizacoesPendentes>> GetContingenciaNFSinteticoAsync(int idProduto, string Cnpj, string serie, DateTime dataIni, DateTime dataFim, string numeroInicial, string numeroFinal);
    Task<IList<AutorizacoesPendentes>> GetContingenciaOffAsync(int idProduto = 2);
    Task<int> GetGuardaMonitoriaAsync();
    Task<int> GetInutilizacaoCancelamentoMonitoriaAsync();
    /// <summary>
    /// Returns an IQueryable so callers can add filters before the query runs.
    /// </summary>
    IQueryable<AutorizacoesPendentes> GetQuery();
    /// <summary>
    /// Same default product as GetContingenciaOffAsync, but returns a composable query instead of a
    /// loaded list.
    /// </summary>
    IQueryable<AutorizacoesPendentes> QueryContingenciaOff(int idProduto = 2);
}
