/*
 * Declares CRUD operations for ErrosSat records keyed by an int id.
 */
using Client.VALNENEX;
using Client.VALNENEX.Interface;

namespace Client.Infrastructure.Interfaces.Repositories;

public interface IErrosSatRepository : IRepository<ErrosSat>
{
    Task DeleteErrosSatByIdAsync(int id);
    Task<IList<ErrosSat>> GetAllErrosSatAsync();
    Task<ErrosSat> GetBydIdAsync(int id);
    Task SaveAsync(ErrosSat dto);
    Task UpdateErrosSatAsync(ErrosSat dto);
}
