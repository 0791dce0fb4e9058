/*
 * Configures nothing for Configuracoes, leaving its mapping to EF Core conventions and the entity
 * type itself.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Client.VALNENEX.Context.ModelConfiguration
{
    public class ConfiguracoesConfiguration : IEntityTypeConfiguration<Configuracoes>
    {
        public void Configure(EntityTypeBuilder<Configuracoes> builder)
        {
        }

    }

}
