/*
 * Applies no settings to AutorizacoesPendentes, so its table and columns follow EF Core
 * conventions and the entity type itself.
 */
using Client.VALNENEX.Domains;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Client.VALNENEX.Context.ModelConfiguration
{
    public class AutorizacoesPendentesConfiguration : IEntityTypeConfiguration<AutorizacoesPendentes>
    {
        public void Configure(EntityTypeBuilder<AutorizacoesPendentes> builder)
        {
        }
    }
}
