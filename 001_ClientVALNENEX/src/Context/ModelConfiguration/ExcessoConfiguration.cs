/*
 * Leaves Excesso with EF Core's conventional mapping plus whatever the entity type itself
 * declares.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Client.VALNENEX.Context.ModelConfiguration
{
    public class ExcessoConfiguration : IEntityTypeConfiguration<Excesso>
    {
        public void Configure(EntityTypeBuilder<Excesso> builder)
        {
        }
    }
}
