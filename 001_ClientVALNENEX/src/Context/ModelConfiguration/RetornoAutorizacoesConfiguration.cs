/*
 * Leaves RetornoAutorizacoes to EF Core conventions plus anything declared on the entity type
 * itself.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Client.VALNENEX.Context.ModelConfiguration
{
    public class RetornoAutorizacoesConfiguration : IEntityTypeConfiguration<RetornoAutorizacoes>
    {
        public void Configure(EntityTypeBuilder<RetornoAutorizacoes> builder)
        {
        }
    }
}
