/*
 * Pairs an int Id with a Descricao string, and UsuarioCacheValue holds an array of these.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Config
{
    [ExcludeFromCodeCoverage]
    public class GrupoEcon
    {
        public string Descricao { get; set; }

        public int Id { get; set; }
    }
}
