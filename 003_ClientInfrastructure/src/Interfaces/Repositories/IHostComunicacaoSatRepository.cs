/*
 * Declares storage for SAT communication hosts: fetch by id or list, save one or many, update,
 * delete, and update serial numbers by id or locally.
 */
using Client.VALNENEX;
using Client.VALNENEX.Interface;

namespace Client.Infrastructure.Interfaces.Repositories;

public interface IHostComunicacaoSatRepository : IRepository<HostComunicacaoSat>
{
    Task DeleteHostComunicacaoSatAsync(HostComunicacaoSat oHostComunicacaoSAT);
    Task DeleteHostComunicacaoSatByIdAsync(int id);
    Task<HostComunicacaoSat> GetBydIdAsync(int id);
    Task<IList<HostComunicacaoSat>> GetHostComunicacaoSatAsync();
    Task SalvarAsync(HostComunicacaoSat oHostComunicacaoSAT);
    /// <summary>
    /// Overload for a whole list that returns a string, unlike the single-item save, which returns
    /// nothing.
    /// </summary>
    Task<string> SalvarAsync(IList<HostComunicacaoSat> listHostComunicacaoSatToSave);
    Task UpdateHostComunicacaoSatAsync(HostComunicacaoSat oHostComunicacaoSAT);
    /// <summary>
    /// Sets the serial number of the host with the given id.
    /// </summary>
    Task UpdateNroSerieSATAsync(long id, string nroSerieSAT);
    /// <summary>
    /// Takes no id, only the serial number to store as the local one.
    /// </summary>
    Task UpdateNumeroSerieSatLocalAsync(string numeroSerieSat);
}
