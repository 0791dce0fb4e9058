/*
 * Groups a Cadastro, a GrupoEconomico, a Pessoa and a collection of Produto entries with an
 * integer Source, with no logic or defaults.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Config
{
    [ExcludeFromCodeCoverage]
    public class DataEmissor
    {
        public Cadastro Cadastro { get; set; }

        public GrupoEconomico GrupoEconomico { get; set; }

        public Pessoa Pessoa { get; set; }

        public ICollection<Produto> Produtos { get; set; }

        public int Source { get; set; }
    }
}
