/*
 * Stores extended property values for identifiers, one row per identifier and schema, and deletes
 * them along with either the identifier or the schema.
 */
using ixraren.data.am.module.models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace ixraren.data.am.module.db.configurations.properties
{
    internal class IdentifierPropertyConfiguration : IEntityTypeConfiguration<IdentifierProperty>
    {
        public void Configure(EntityTypeBuilder<IdentifierProperty> builder)
        {
            // Composite key: EntryId names the identifier, so each identifier has at most one
            // value per schema.
            builder.HasKey(x => new {x.EntryId, x.PropertySchemaId});

            builder.HasOne(x => x.Identifier)
                .WithMany(x => x.ExtendedParams)
                .HasForeignKey(x => x.EntryId)
                .OnDelete(DeleteBehavior.Cascade);

            // Deleting a schema clears its values on every identifier, just as deleting an
            // identifier clears its own values.
            builder.HasOne(x => x.PropertySchema)
                .WithMany(x => x.ExtendedParams)
                .HasForeignKey(x => x.PropertySchemaId)
                .OnDelete(DeleteBehavior.Cascade);

            builder.Property(x => x.CreatedAt).HasDefaultValueSql("CURRENT_TIMESTAMP");
            builder.Property(x => x.UpdatedAt).HasDefaultValueSql("CURRENT_TIMESTAMP");
        }
    }
}
