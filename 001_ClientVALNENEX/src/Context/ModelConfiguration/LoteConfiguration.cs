/*
 * Adds no mapping rules for Lote, leaving conventions and the entity's own declarations in charge.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;


namespace Client.VALNENEX.Context.ModelConfiguration
{
    public class LoteConfiguration : IEntityTypeConfiguration<Lote>
    {
        public void Configure(EntityTypeBuilder<Lote> builder)
        {
        }
    }
}
