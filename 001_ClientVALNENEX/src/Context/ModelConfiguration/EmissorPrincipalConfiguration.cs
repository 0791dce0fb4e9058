/*
 * Applies nothing to EmissorPrincipal, so its mapping comes from EF Core conventions and the
 * entity's own declarations.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Client.VALNENEX.Context.ModelConfiguration
{
    public class EmissorPrincipalConfiguration : IEntityTypeConfiguration<EmissorPrincipal>
    {
        public void Configure(EntityTypeBuilder<EmissorPrincipal> builder)
        {
        }
    }
}
