/*
 * Holds the GrupoEconomico data referenced by DataEmissor. The two id fields are nullable ints,
 * while FatorCambio is a byte, limited to 0 through 255.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Config
{
    [ExcludeFromCodeCoverage]
    public class GrupoEconomico
    {
        public int CodigoIndicadorMoeda { get; set; }

        public string Descricao { get; set; }

        public byte FatorCambio { get; set; }

        public int? IdentificadorPessoaJurica { get; set; }

        public int? IdGrpEcon { get; set; }

        public bool MoedaForte { get; set; }
    }
}
