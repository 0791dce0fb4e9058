/*
 * Adds no mapping rules for Administradoras, so it keeps EF Core's conventions and whatever the
 * entity declares.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Client.VALNENEX.Context.ModelConfiguration
{
    public class AdministradorasConfiguration : IEntityTypeConfiguration<Administradoras>
    {
        public void Configure(EntityTypeBuilder<Administradoras> builder)
        {
        }
    }
}
