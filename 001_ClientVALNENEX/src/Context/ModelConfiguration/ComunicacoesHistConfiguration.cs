/*
 * Adds no rules for ComunicacoesHist, so its table and columns come from conventions and the
 * entity's own declarations.
 */
using Client.VALNENEX.Domains;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Client.VALNENEX.Context.ModelConfiguration
{
    public class ComunicacoesHistConfiguration : IEntityTypeConfiguration<ComunicacoesHist>
    {
        public void Configure(EntityTypeBuilder<ComunicacoesHist> builder)
        {
        }
    }
}
