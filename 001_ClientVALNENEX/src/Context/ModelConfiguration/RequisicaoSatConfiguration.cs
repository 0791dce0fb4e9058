/*
 * Applies no settings to RequisicaoSat, so its mapping comes from conventions and the entity type
 * itself.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Client.VALNENEX.Context.ModelConfiguration
{
    public class RequisicaoSatConfiguration : IEntityTypeConfiguration<RequisicaoSat>
    {
        public void Configure(EntityTypeBuilder<RequisicaoSat> builder)
        {
        }
    }
}
