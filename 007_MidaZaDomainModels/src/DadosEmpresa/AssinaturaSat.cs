/*
 * Pairs the issuer's CNPJ with the software house's CNPJ as settable strings.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.DadosEmpresa
{
    [ExcludeFromCodeCoverage]
    public class AssinaturaSat
    {
        public string CnpjEmissor { get; set; }
        public string CnpjSoftwareHouse { get; set; }
    }
}
