/*
 * Maps the property scheme entity, with an Id key, a database-generated SerialId, stored defaults
 * for three text columns, a category reference and timestamp defaults, while the person and
 * department value collections stay unmapped.
 */
using ixraren.data.am.module.models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace ixraren.data.am.module.db.configurations.properties;

struct PropertySchemeConfiguration : Microsoft.EntityFrameworkCore.IEntityTypeConfiguration<PropertyScheme>
{
    public readonly void Configure(EntityTypeBuilder<PropertyScheme> builder)
    {
        builder.HasKey(p => p.Id);

        // EF Core expects the database to produce SerialId on both insert and update, and reads it
        // back after saving.
        builder.Property(x => x.SerialId)
               .ValueGeneratedOnAddOrUpdate();

        builder.Property(x => x.Description)
               .HasDefaultValue("");

        builder.Property(x => x.DefaultValue)
               .HasDefaultValue("{}");

        builder.Property(x => x.Constraint)
               .HasDefaultValue("{}");

        builder.HasOne(x => x.PropertyCategory)
               .WithMany()
               .HasForeignKey(x => x.PropertyCategoryId);

        // Person and department values point to their own schema tables, not to schemes, so these
        // collections are not mapped.
        builder.Ignore(x => x.PersonExtendedParams);
        builder.Ignore(x => x.DepartmentExtendedParams);

        builder.Property(x => x.CreatedAt)
               .HasDefaultValueSql("CURRENT_TIMESTAMP");

        // Both timestamps take the database time only when a row is inserted; nothing in this
        // mapping refreshes UpdatedAt on update.
        builder.Property(x => x.UpdatedAt)
               .HasDefaultValueSql("CURRENT_TIMESTAMP");
    }
}
