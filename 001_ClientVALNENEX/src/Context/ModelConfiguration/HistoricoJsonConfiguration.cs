/*
 * Applies no rules to HistoricoJson, leaving its mapping to conventions and the entity type
 * itself.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Client.VALNENEX.Context.ModelConfiguration
{
    public class HistoricoJsonConfiguration : IEntityTypeConfiguration<HistoricoJson>
    {
        public void Configure(EntityTypeBuilder<HistoricoJson> builder)
        {
        }
    }
}
