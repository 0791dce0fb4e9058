/*
 * Configures nothing for FabricantesAutorizados, so its table and columns come from EF Core
 * conventions and the entity's declarations.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Client.VALNENEX.Context.ModelConfiguration
{
    public class FabricantesAutorizadosConfiguration : IEntityTypeConfiguration<FabricantesAutorizados>
    {
        public void Configure(EntityTypeBuilder<FabricantesAutorizados> builder)
        {
        }
    }
}
