/*
 * Leaves IntegracaoSap to EF Core conventions and anything declared on the entity type itself.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Client.VALNENEX.Context.ModelConfiguration
{
    public class IntegracaoSapConfiguration : IEntityTypeConfiguration<IntegracaoSap>
    {
        public void Configure(EntityTypeBuilder<IntegracaoSap> builder)
        {
        }
    }
}
