/*
 * Applies no configuration to ConciliacaoPendente, so EF Core conventions and the entity type
 * alone shape its table and columns.
 */
using Client.VALNENEX.Domains;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Client.VALNENEX.Context.ModelConfiguration
{
    public class ConciliacaoPendenteConfiguration : IEntityTypeConfiguration<ConciliacaoPendente>
    {
        public void Configure(EntityTypeBuilder<ConciliacaoPendente> builder)
        {
        }
    }
}
