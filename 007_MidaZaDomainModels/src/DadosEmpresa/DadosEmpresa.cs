/*
 * Top-level company payload that combines an Empresa, a NumeroOP and the collection of Produto
 * entries.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.DadosEmpresa
{
    [ExcludeFromCodeCoverage]
    public class DadosEmpresa
    {
        public Empresa Empresa { get; set; }
        public long NumeroOP { get; set; }
        public ICollection<Produto> Produtos { get; set; }
    }
}
