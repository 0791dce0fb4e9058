using DanfeGenerator.Models;
using MidaZa.Domain.Models.Config;
using Client.Common.Models;

namespace Client.Interfaces.DanfeGenerator
{
    /// <summary>
    /// TPayload is contravariant, so a resolver for a base payload type can stand in for one taking
    /// a derived type.
    /// </summary>
    public interface IDanfeTypeResolver<in TPayload>
        where TPayload : ICustomDataClient
    {
        /// <summary>
        /// Saber que tipo de DANFE esta solicitando a geração.
        /// </summary>
        /// <param name="payload">Payload do corpo da requisição.</param>
        /// <param name="dadosEmissor">Objeto com dados de configuração do emissor.</param>
        /// <param name="retorno">Objeto com a resposta da autorização.</param>
        /// <returns></returns>
        DanfeType Resolve(
            TPayload payload,
            DadosEmissor dadosEmissor,
            RetornoPadraoClient retorno);
    }
}
