/*
 * Used by DadosEmissor.MensagemImpressao. It holds a Codigo string, a non-nullable ImprimeMensagem
 * flag and a nullable GerarValoresItens flag.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Config
{
    [ExcludeFromCodeCoverage]
    public class MensagemImpressao
    {
        public string Codigo { get; set; }

        public bool? GerarValoresItens { get; set; }

        public bool ImprimeMensagem { get; set; }
    }
}
