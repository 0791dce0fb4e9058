/*
 * Adds no settings for DadosPagamentoCartao, so its table follows conventions and the entity
 * type's own declarations.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Client.VALNENEX.Context.ModelConfiguration
{
    public class DadosPagamentoCartaoConfiguration : IEntityTypeConfiguration<DadosPagamentoCartao>
    {
        public void Configure(EntityTypeBuilder<DadosPagamentoCartao> builder)
        {
        }
    }
}
