/*
 * Adds no configuration for NotasSolicitadas, so conventions and the entity's own declarations
 * define its mapping.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Client.VALNENEX.Context.ModelConfiguration
{
    public class NotasSolicitadasConfiguration : IEntityTypeConfiguration<NotasSolicitadas>
    {
        public void Configure(EntityTypeBuilder<NotasSolicitadas> builder)
        {
        }
    }
}
