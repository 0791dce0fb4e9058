/*
 * A CacheValueBase entry pairing an int Id with a Motivo string.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Config
{
    [ExcludeFromCodeCoverage]
    public class MotivoInativacaoCacheValue : CacheValueBase
    {
        public int Id { get; set; }

        public string Motivo { get; set; }
    }
}
