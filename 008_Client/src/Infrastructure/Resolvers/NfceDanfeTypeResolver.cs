/*
 * Chooses the NFC-e DANFE layout by precedence. A 56mm request wins regardless of the issuer, then
 * an issuer using the ecological DANFE.
 */
using DanfeGenerator.Models;

using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;

using Client.Common.Models;
using Client.Interfaces;
using Client.Interfaces.DanfeGenerator;

namespace Client.Infrastructure.Resolvers;

public class NfceDanfeTypeResolver<TPayload> : IDanfeTypeResolver<TPayload> where TPayload : ICustomDataClient
{
    public DanfeType Resolve(TPayload payload, DadosEmissor dadosEmissor, RetornoPadraoClient retorno)
    {
        if (payload.GetGeraDanfe56mm()) return DanfeType.MonoPagina;
        // A null dadosEmissor counts as not ecological.
        if (dadosEmissor?.UtilizaDanfeEcologica == true) return DanfeType.ExtratoConsumoEcologico;

        return DanfeType.ExtratoConsumo;
    }
}
