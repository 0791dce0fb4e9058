/*
 * Used by DadosEmissor.RodapeDanfe. It holds logo bytes, a Mensagem string and a UtilizarLogo
 * flag, with no logic.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Config
{
    [ExcludeFromCodeCoverage]
    public class RodapeDanfe
    {
        public byte[] Logo { get; set; }

        public string Mensagem { get; set; }

        public bool UtilizarLogo { get; set; }
    }
}
