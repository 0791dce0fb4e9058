/*
 * Declares certificate lookups by id, a full listing and saving.
 */
using Client.VALNENEX.Domains;

using Client.VALNENEX.Interface;

namespace Client.Infrastructure.Interfaces.Repositories;

public interface ICertificadoRepository : IRepository<Certificado>
{
    Task<Certificado> GetCertificadoByIdAsync(int id);
    Task<IList<Certificado>> GetCertificadosAsync();
    Task SalvarAsync(Certificado certificado);
}
