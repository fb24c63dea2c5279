/*
 * Fluent rules for the Configuration entity: Id is the key, the database generates SerialId, and
 * both timestamps default to CURRENT_TIMESTAMP.
 */
using ixraren.data.em.module.models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace ixraren.data.em.module.db.configurations;

internal struct ConfigurationCfg : IEntityTypeConfiguration<Configuration>
{
    public readonly void Configure(EntityTypeBuilder<Configuration> builder)
    {
        builder.HasKey(pp => pp.Id);

        // EF Core never writes SerialId on insert or update, and it reads back the value the
        // database produces.
        builder.Property(pp => pp.SerialId)
            .ValueGeneratedOnAddOrUpdate();

        builder.Property(x => x.CreatedAt)
            .HasDefaultValueSql("CURRENT_TIMESTAMP");

        builder.Property(x => x.UpdatedAt)
            .HasDefaultValueSql("CURRENT_TIMESTAMP");
    }
}
