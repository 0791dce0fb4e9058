/*
 * One entry of DadosEmissor.Emissor_URLList. It has int type codes, an int Indica_PDE and an
 * optional Ordem that stays null when unset.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Config
{
    [ExcludeFromCodeCoverage]
    public class EmissorUrl
    {
        public int Indica_PDE { get; set; }

        public int? Ordem { get; set; }

        public int TipoProcessamento { get; set; }

        public int TipoServidor { get; set; }

        public string URL { get; set; }
    }
}
