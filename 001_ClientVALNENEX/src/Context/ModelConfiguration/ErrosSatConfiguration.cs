/*
 * Adds nothing to the ErrosSat mapping, so conventions and the entity type alone decide its
 * columns.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Client.VALNENEX.Context.ModelConfiguration
{
    public class ErrosSatConfiguration : IEntityTypeConfiguration<ErrosSat>
    {
        public void Configure(EntityTypeBuilder<ErrosSat> builder)
        {
        }
    }
}
