/*
 * Leaves the Autenticacao mapping untouched, so conventions and the entity's own declarations
 * decide its table and columns.
 */
using Client.VALNENEX.Domains;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore;

namespace Client.VALNENEX.Context.ModelConfiguration
{
    public class AutenticacaoConfiguration : IEntityTypeConfiguration<Autenticacao>
    {
        public void Configure(EntityTypeBuilder<Autenticacao> builder)
        {

        }
    }
}
