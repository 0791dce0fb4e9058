/*
 * Configures nothing for RetornoTempoMedio, so conventions and the entity type alone decide its
 * columns and table.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Client.VALNENEX.Context.ModelConfiguration
{
    public class RetornoTempoMedioConfiguration : IEntityTypeConfiguration<RetornoTempoMedio>
    {
        public void Configure(EntityTypeBuilder<RetornoTempoMedio> builder)
        {
        }
    }
}
