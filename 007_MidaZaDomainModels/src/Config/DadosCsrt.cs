/*
 * Holds a CSRT string with its SEFAZ identifier, state code and an inactive flag, all settable.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Config
{
    [ExcludeFromCodeCoverage]
    public class DadosCsrt
    {
        public string Csrt { get; set; }
        public string IdSefaz { get; set; }
        public bool Inativo { get; set; }
        public string Uf { get; set; }
    }
}
