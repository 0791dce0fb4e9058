/*
 * Adds nothing to the CacheDatabase mapping, so EF Core conventions and the entity's own
 * declarations determine its schema.
 */
using Client.VALNENEX.Domains;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Client.VALNENEX.Context.ModelConfiguration
{
    public class CacheDatabaseConfiguration : IEntityTypeConfiguration<CacheDatabase>
    {
        public void Configure(EntityTypeBuilder<CacheDatabase> builder)
        {
        }
    }
}
