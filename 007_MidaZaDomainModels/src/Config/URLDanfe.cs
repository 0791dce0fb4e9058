/*
 * One entry of DadosEmissor.URLDanfeList. It pairs the UrlDanfe and UrlDanfeConsulta strings with
 * VersaoQRCode and VersaoSchema strings.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Config
{
    [ExcludeFromCodeCoverage]
    public class URLDanfe
    {
        public string UrlDanfe { get; set; }

        public string UrlDanfeConsulta { get; set; }

        public string VersaoQRCode { get; set; }

        public string VersaoSchema { get; set; }
    }
}
