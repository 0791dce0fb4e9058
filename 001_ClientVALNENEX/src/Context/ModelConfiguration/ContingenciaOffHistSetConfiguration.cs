/*
 * Leaves the ContingenciaOffHistSet mapping to EF Core conventions and anything declared on the
 * entity type itself.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Client.VALNENEX.Context.ModelConfiguration
{
    public class ContingenciaOffHistSetConfiguration : IEntityTypeConfiguration<ContingenciaOffHistSet>
    {
        public void Configure(EntityTypeBuilder<ContingenciaOffHistSet> builder)
        {
        }
    }
}
