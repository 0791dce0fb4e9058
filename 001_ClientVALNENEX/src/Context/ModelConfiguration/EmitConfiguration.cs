/*
 * Gives the Emit columns cRegTrib and cRegTribISSQN a precision of 1 and a scale of 0, so each
 * holds a single digit with no decimals. It also marks both columns as not required.
 */
using Client.VALNENEX.Context.Helper;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Client.VALNENEX.Context.ModelConfiguration
{
    public class EmitConfiguration : IEntityTypeConfiguration<Emit>
    {
        public void Configure(EntityTypeBuilder<Emit> builder)
        {
            builder.Property(p => p.cRegTrib).HasPrecision(1, 0).IsOptional();
            builder.Property(p => p.cRegTribISSQN).HasPrecision(1, 0).IsOptional();

        }

    }
}
