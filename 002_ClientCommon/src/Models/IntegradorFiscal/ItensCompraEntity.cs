/*
 * Purchase item with optional quantity, discount and price fields. Parametros nests further
 * ItensCompraEntity items, so a tree can be built, and it may be null.
 */
using System.Collections.Generic;
namespace Client.Common.Models.IntegradorFiscal
{
    public class ItensCompraEntity
    {
        public string Descricao { get; set; }
        public int? Id { get; set; }
        public string Nome { get; set; }
        public List<ItensCompraEntity> Parametros { get; set; }
        public int? Quantidade { get; set; }
        public string ReferenciaItem { get; set; }
        public decimal? ValorDesconto { get; set; }
        public decimal? ValorProduto { get; set; }
        public decimal? ValorProdutoEmCentavos { get; set; }
    }
}
