/*
 * Declares manufacturer lookups by id, listings of all or only active entries, and an update.
 */
using Client.VALNENEX;
using Client.VALNENEX.Interface;

namespace Client.Infrastructure.Interfaces.Repositories;

/// <summary>
/// Extends IRepository for FabricantesAutorizados records.
/// </summary>
public interface IFabricantesAutorizadosRepository : IRepository<FabricantesAutorizados>
{
    Task<FabricantesAutorizados> GetFabricanteAsync(int Id_Fabricante);
    Task<IList<FabricantesAutorizados>> GetFabricantesAtivosAsync();
    Task<IList<FabricantesAutorizados>> GetFabricantesDTOAsync();
    Task UpdateFabricantesAutorizadosAsync(FabricantesAutorizados dto);
}
