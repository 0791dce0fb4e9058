/*
 * Leaves NotaProcessoIncompleto with EF Core's conventional mapping and whatever the entity type
 * itself declares.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Client.VALNENEX.Context.ModelConfiguration
{
    public class NotaProcessoIncompletoConfiguration : IEntityTypeConfiguration<NotaProcessoIncompleto>
    {
        public void Configure(EntityTypeBuilder<NotaProcessoIncompleto> builder)
        {
        }
    }
}
