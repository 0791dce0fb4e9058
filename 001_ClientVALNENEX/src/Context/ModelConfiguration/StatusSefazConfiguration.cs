/*
 * Applies no rules to StatusSefaz, leaving its mapping to EF Core conventions and the entity
 * itself.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Client.VALNENEX.Context.ModelConfiguration
{
    public class StatusSefazConfiguration : IEntityTypeConfiguration<StatusSefaz>
    {
        public void Configure(EntityTypeBuilder<StatusSefaz> builder)
        {
        }
    }


}
