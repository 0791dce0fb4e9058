/*
 * Configures nothing for JsonTable, so its mapping follows EF Core conventions and the entity
 * type's declarations.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Client.VALNENEX.Context.ModelConfiguration
{
    public class JsonConfiguration : IEntityTypeConfiguration<JsonTable>
    {
        public void Configure(EntityTypeBuilder<JsonTable> builder)
        {
        }
    }
}
