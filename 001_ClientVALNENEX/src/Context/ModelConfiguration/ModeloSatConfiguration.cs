/*
 * Applies nothing to ModeloSat, so its table and columns follow conventions and the entity type
 * itself.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Client.VALNENEX.Context.ModelConfiguration
{
    public class ModeloSatConfiguration : IEntityTypeConfiguration<ModeloSat>
    {
        public void Configure(EntityTypeBuilder<ModeloSat> builder)
        {
        }
    }
}
