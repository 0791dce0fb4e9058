/*
 * Address record with street, number, complement, district and postal code as strings, and the
 * IBGE municipality code and street type as ints.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.DadosEmpresa
{
    [ExcludeFromCodeCoverage]
    public class Endereco
    {
        public string Bairro { get; set; }
        /// <summary>
        /// Cep is a string, so leading zeros are kept.
        /// </summary>
        public string Cep { get; set; }
        public int CodigoIBGEMunicipio { get; set; }
        public string Complemento { get; set; }
        public string Logradouro { get; set; }
        public string Numero { get; set; }
        public int TipoLogradouro { get; set; }
    }
}
