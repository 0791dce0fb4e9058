/*
 * Configures nothing for RequisicaoIntegrador, leaving its table to EF Core conventions and the
 * entity's own declarations.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Client.VALNENEX.Context.ModelConfiguration
{
    public class RequisicaoIntegradorConfiguration : IEntityTypeConfiguration<RequisicaoIntegrador>
    {
        public void Configure(EntityTypeBuilder<RequisicaoIntegrador> builder)
        {
        }
    }
}
