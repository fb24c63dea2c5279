/*
 * Sets the same key and generated-column rules as ConfigurationCfg, this time for the Template
 * entity.
 */
using ixraren.data.em.module.models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace ixraren.data.em.module.db.configurations;

internal struct TemplateCfg : IEntityTypeConfiguration<Template>
{
    public readonly void Configure(EntityTypeBuilder<Template> builder)
    {
        builder.HasKey(x => x.Id);
        builder.Property(x => x.SerialId)
            .ValueGeneratedOnAddOrUpdate();

        // A SQL default fills a column only on insert. EF Core leaves the column out when the
        // property still holds its CLR default value.
        builder.Property(x => x.CreatedAt)
            .HasDefaultValueSql("CURRENT_TIMESTAMP");

        builder.Property(x => x.UpdatedAt)
            .HasDefaultValueSql("CURRENT_TIMESTAMP");
    }
}
