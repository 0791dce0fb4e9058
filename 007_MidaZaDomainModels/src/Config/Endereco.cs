/*
 * Holds an address as strings plus two int codes, CodigoIBGEMunicipio and TipoLogradouro, and it
 * is the type of Pessoa.Endereco. The int fields read as 0 when unset, while the strings stay
 * null.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Config
{
    [ExcludeFromCodeCoverage]
    public class Endereco
    {
        public string Bairro { get; set; }

        public string Cep { get; set; }

        public int CodigoIBGEMunicipio { get; set; }

        public string Complemento { get; set; }

        public string DescMunicipio { get; set; }

        public string Logradouro { get; set; }

        public string Numero { get; set; }

        public int TipoLogradouro { get; set; }

        public string UF { get; set; }
    }
}
