/*
 * Declares issuer (Emit) storage: lookups by id, CNPJ, main issuer or an id list, along with
 * listing, saving, updating and deletion.
 */
using Client.VALNENEX;
using Client.VALNENEX.Interface;

namespace Client.Infrastructure.Interfaces.Repositories;

public interface IEmitRepository : IRepository<Emit>
{
    Task DeleteEmitAsync(Emit emissor);
    Task DeleteEmitByIdAsync(long id);
    Task<List<Emit>> GetAllEmitAsync();
    Task<Emit> GetEmissorByIdAsync(int idEmit);
    Task<IList<Emit>> GetEmissoresAsync();
    Task<List<Emit>> GetEmissoresByIDEmissorPrincipalAsync(long id);
    /// <summary>
    /// The id list holds nullable ints, so callers may pass null entries.
    /// </summary>
    Task<List<Emit>> GetEmissoresByIdsAsync(List<int?> idsEmissores);
    Task<Emit> GetEmitByCNPJAsync(string cnpj);
    /// <summary>
    /// Fetches an issuer selected by its authorization indicator rather than by a key.
    /// </summary>
    Task<Emit> GetEmitByIndicaAutorizacaoAsync();
    IQueryable<Emit> GetQuery();
    Task SalvarEmitAsync(Emit emissor);
    Task UpdateEmissorAsync(Emit dto);
}
