/*
 * Declares get, save and update for the single main issuer record.
 */
using Client.VALNENEX;
using Client.VALNENEX.Interface;

namespace Client.Infrastructure.Interfaces.Repositories;

public interface IEmissorPrincipalRepository : IRepository<EmissorPrincipal>
{
    Task AtualizaEmissorPrincipalAsync(EmissorPrincipal emissorPrincipal);
    Task<EmissorPrincipal> GetEmissorPrincipalAsync();
    Task SalvarEmissorPrincipalAsync(EmissorPrincipal emissorPrincipal);
}
