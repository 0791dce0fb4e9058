/*
 * One entry of DadosEmissor.Emissor_Situacao_ProdutosList. It has an int Ativo, a MotivoInativacao
 * text, an int Produto and a time value.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Config
{
    [ExcludeFromCodeCoverage]
    public class EmissorSituacaoProdutos
    {
        public int Ativo { get; set; }

        public string MotivoInativacao { get; set; }

        public int Produto { get; set; }

        public int TempoProcessoIncompleto { get; set; }
    }
}
