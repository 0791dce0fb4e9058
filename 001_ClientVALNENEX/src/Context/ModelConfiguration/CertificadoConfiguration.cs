/*
 * Configures nothing for Certificado, so its mapping comes from EF Core conventions and anything
 * the entity type declares.
 */
using Client.VALNENEX.Domains;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Client.VALNENEX.Context.ModelConfiguration
{
    public class CertificadoConfiguration : IEntityTypeConfiguration<Domains.Certificado>
    {
        public void Configure(EntityTypeBuilder<Domains.Certificado> builder)
        {
        }
    }
}
