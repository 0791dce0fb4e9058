/*
 * A CacheValueBase entry holding one Url, three UrlDanfe strings, and int GrupoServico, Id,
 * IdServicoDetalhe and IdServicoTipo codes.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Config
{
    [ExcludeFromCodeCoverage]
    public class WsSefazCacheValue : CacheValueBase
    {
        public int GrupoServico { get; set; }

        public int Id { get; set; }

        public int IdServicoDetalhe { get; set; }

        public int IdServicoTipo { get; set; }

        public string Url { get; set; }

        public string UrlDanfe { get; set; }

        public string UrlDanfeConsulta { get; set; }

        public string UrlDanfeVersao { get; set; }
    }
}
