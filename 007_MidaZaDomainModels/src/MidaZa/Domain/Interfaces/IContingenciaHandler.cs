/*
 * Contingencia contract. It answers whether an issuer is under contingencia and which
 * TipoContingencia applies to an issuer. It also switches contingencia on or off for a CNPJ.
 */
using System.Threading.Tasks;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.Response;

namespace MidaZa.Domain.Interfaces
{
    public interface IContingenciaHandler
    {
        Task<bool> CheckClientIsUnderContingenciaAsync(DataEmissor dataEmissor);

        Task<TipoContingencia> CheckContingenciaAsync(DataEmissor dataEmissor);

        Task<ContingenciaResponse> SetEmissorToContingenciaAsync(string cnpj, bool contingenciaOn);
    }
}
