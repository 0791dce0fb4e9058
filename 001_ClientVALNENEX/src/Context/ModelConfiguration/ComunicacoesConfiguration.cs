/*
 * Leaves Comunicacoes to EF Core's conventional mapping plus whatever the entity type itself
 * declares.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Client.VALNENEX.Context.ModelConfiguration
{
    public class ComunicacoesConfiguration : IEntityTypeConfiguration<Comunicacoes>
    {
        public void Configure(EntityTypeBuilder<Comunicacoes> builder)
        {
        }
    }
}
