/*
 * Authorizes from an AutorizaXml payload and returns the client's standard result.
 */
using Client.Common.Models;
using Client.Models.RequestPayload;

namespace Client.Interfaces.Workers
{
    public interface IAutorizacaoXml
    {
        Task<RetornoPadraoClient> ExecuteAsync(AutorizaXml payload);
    }
}
