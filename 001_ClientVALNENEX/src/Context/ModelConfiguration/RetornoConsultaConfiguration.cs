/*
 * Adds nothing to the RetornoConsulta mapping, so EF Core conventions and the entity's
 * declarations shape its table.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Client.VALNENEX.Context.ModelConfiguration
{
    public class RetornoConsultaConfiguration : IEntityTypeConfiguration<RetornoConsulta>
    {
        public void Configure(EntityTypeBuilder<RetornoConsulta> builder)
        {
        }
    }
}
