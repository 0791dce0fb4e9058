/*
 * Authorizes an NF-e from an AutorizaNfe payload and returns the client's standard result.
 */
using Client.Common.Models;
using Client.Models.RequestPayload;

namespace Client.Interfaces.Workers
{
    public interface IAutorizacaoNfe
    {
        Task<RetornoPadraoClient> ExecuteAsync(AutorizaNfe payload);
    }
}
