/*
 * Defines the extended property schemas for identifiers. Each schema sits under a PropertyCategory
 * and owns the IdentifierProperty value rows. Description, DefaultValue and Constraint get
 * database defaults when left unset.
 */
using ixraren.data.am.module.models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace ixraren.data.am.module.db.configurations.properties
{
    internal class IdentifierPropertySchemaConfiguration : IEntityTypeConfiguration<IdentifierPropertySchema>
    {
        public void Configure(EntityTypeBuilder<IdentifierPropertySchema> builder)
        {
            builder.HasKey(p => p.Id);

            builder.Property(x => x.SerialId).ValueGeneratedOnAddOrUpdate();
            // An unset Description becomes an empty string, and an unset DefaultValue or
            // Constraint becomes the literal text {}.
            builder.Property(x => x.Description).HasDefaultValue(string.Empty);
            builder.Property(x => x.DefaultValue).HasDefaultValue("{}");
            builder.Property(x => x.Constraint).HasDefaultValue("{}");

            // Cascade: deleting the category deletes these schemas, which in turn deletes their
            // identifier values.
            builder.HasOne(x => x.PropertyCategory)
                .WithMany(x => x.IdentifierPropertySchemas)
                .HasForeignKey(x => x.PropertyCategoryId)
                .OnDelete(DeleteBehavior.Cascade);

            // This is the schema side of the relationship configured in
            // IdentifierPropertyConfiguration; no delete behavior is set here, so that file's
            // cascade applies.
            builder
                .HasMany(x => x.ExtendedParams)
                .WithOne(x => x.PropertySchema)
                .HasForeignKey(x => x.PropertySchemaId);

            builder.Property(x => x.CreatedAt).HasDefaultValueSql("CURRENT_TIMESTAMP");
            builder.Property(x => x.UpdatedAt).HasDefaultValueSql("CURRENT_TIMESTAMP");
        }
    }
}
