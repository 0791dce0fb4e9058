/*
 * Translates the payload's GetTpDanfe value into an NFe DANFE layout. Only four FS_ variants get
 * specific layouts, and dadosEmissor and retorno are ignored.
 */
using DanfeGenerator.Models;

using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;

using Client.Common.Models;
using Client.Interfaces;
using Client.Interfaces.DanfeGenerator;

namespace Client.Infrastructure.Resolvers;

public class NfeDanfeTypeResolver<TPayload> : IDanfeTypeResolver<TPayload> where TPayload : ICustomDataClient
{
    public DanfeType Resolve(TPayload payload, DadosEmissor dadosEmissor, RetornoPadraoClient retorno)
    {
        // Any unlisted TipoEmissaoDanfe value, including FS_RETRATO's neighbours not named here,
        // falls through to DanfeRetratoA4.
        return payload.GetTpDanfe() switch
        {
            TipoEmissaoDanfe.FS_A4_SIMPLIFICADO => DanfeType.DanfeA4Simplificado,
            TipoEmissaoDanfe.FS_RETRATO => DanfeType.DanfeRetratoA4PaginaUnica,
            TipoEmissaoDanfe.FS_A4_SIMPLIFICADO_RETRATO => DanfeType.DanfeRetratoA4SimplificadoPaginaUnica,
            TipoEmissaoDanfe.FS_A4_SIMPLIFICADO_RETRATO_RESUMIDO => DanfeType.DanfeRetratoA4SimplificadoResumidoPaginaUnica,
            _ => DanfeType.DanfeRetratoA4
        };
    }
}
