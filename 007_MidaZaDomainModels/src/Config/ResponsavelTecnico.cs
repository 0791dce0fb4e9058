/*
 * One entry of DadosEmissor.ResponsavelTecnicoList. It has contact strings like those of
 * DadosResponsavelTecnico plus a CSRT string and an optional int ID_CSRT.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Config
{
    [ExcludeFromCodeCoverage]
    public class ResponsavelTecnico
    {
        public string CNPJ { get; set; }

        public string Contato { get; set; }

        public string CSRT { get; set; }

        public string Email { get; set; }

        public string Fone { get; set; }

        public int? ID_CSRT { get; set; }
    }
}
