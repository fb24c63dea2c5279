/*
 * Stores extended property values for access points, one row per access point and schema, with
 * each row tied to both its AccessPoint and its AccessPointPropertySchema.
 */
using ixraren.data.am.module.models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace ixraren.data.am.module.db.configurations.properties
{
    internal class AccessPointPropertyConfiguration : IEntityTypeConfiguration<AccessPointProperty>
    {
        public void Configure(EntityTypeBuilder<AccessPointProperty> builder)
        {
            // Composite key, so an access point holds at most one value per schema; a second row
            // with the same pair is rejected.
            builder.HasKey(x => new {x.EntryId, x.PropertySchemaId});

            builder.HasOne(x => x.AccessPoint)
                .WithMany(x => x.ExtendedParams)
                .HasForeignKey(x => x.EntryId)
                .OnDelete(DeleteBehavior.Cascade);

            // Deleting a schema removes its values on every access point, just as deleting an
            // access point removes its own values.
            builder.HasOne(x => x.PropertySchema)
                .WithMany(x => x.ExtendedParams)
                .HasForeignKey(x => x.PropertySchemaId)
                .OnDelete(DeleteBehavior.Cascade);

            builder.Property(x => x.CreatedAt).HasDefaultValueSql("CURRENT_TIMESTAMP");
            builder.Property(x => x.UpdatedAt).HasDefaultValueSql("CURRENT_TIMESTAMP");
        }
    }
}
