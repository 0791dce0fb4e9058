/*
 * Picks the CFe DANFE layout from two booleans: whether cStat is exactly "07000" and what the
 * payload's GetGeraDanfe56mm reports. The pair is looked up in a four-entry table.
 */
using DanfeGenerator.Models;

using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;

using Client.Common.Models;
using Client.Interfaces;
using Client.Interfaces.DanfeGenerator;

namespace Client.Infrastructure.Resolvers;

public class CFeDanfeTypeResolver<TPayload> : IDanfeTypeResolver<TPayload> where TPayload : ICustomDataClient
{
    private readonly Dictionary<(bool emitido, bool utilizaEcologica), DanfeType> _rules = new()
    {
        { (true, true), DanfeType.ExtratoConsumoNFCeEcologicoEmitida },
        { (true, false), DanfeType.ExtratoConsumoNFCeEmitida },
        { (false, true), DanfeType.ExtratoConsumoNFCeEcologico },
        { (false, false), DanfeType.ExtratoConsumoNFCe }
    };

    public DanfeType Resolve(TPayload payload, DadosEmissor dadosEmissor, RetornoPadraoClient retorno)
    {
        bool emitido = retorno.cStat.Equals("07000");
        bool geraDanfe56mm = payload.GetGeraDanfe56mm();

        // All four pairs are present, so the indexer never misses. For example, cStat "07000" with
        // GetGeraDanfe56mm false gives ExtratoConsumoNFCeEmitida.
        return _rules[(emitido, geraDanfe56mm)];
    }
}
