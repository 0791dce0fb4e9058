/*
 * Adds no settings for HostComunicacaoSat, so EF Core conventions and the entity's own
 * declarations determine its mapping.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Client.VALNENEX.Context.ModelConfiguration
{
    public class HostComunicacaoSatConfiguration : IEntityTypeConfiguration<HostComunicacaoSat>
    {
        public void Configure(EntityTypeBuilder<HostComunicacaoSat> builder)
        {
        }
    }
}
