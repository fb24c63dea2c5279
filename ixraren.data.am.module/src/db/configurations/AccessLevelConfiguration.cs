/*
 * Maps the access level entity. It sets generated keys, four many-to-many links through explicit
 * join entities, a one-to-many link to access points, and timestamp defaults. Each join entity's
 * composite key and cascade rules live in its own configuration, and both sides must name the same
 * navigations.
 */
namespace ixraren.data.am.module.db.configurations;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

using ixraren.data.am.module.models;

internal class AccessLevelConfiguration : IEntityTypeConfiguration<AccessLevel>
{
    public void Configure(EntityTypeBuilder<AccessLevel> builder)
    {
        builder.HasKey(x => x.Id);
        builder.Property(x => x.Id).ValueGeneratedOnAdd();
        // SerialId is generated by the database on both insert and update. EF Core reads it back
        // after saving and does not send values assigned to it.
        builder.Property(x => x.SerialId).ValueGeneratedOnAddOrUpdate();

        //отношения многие ко многим
        builder.HasMany(x => x.Biometrics)
            .WithMany(x => x.AccessLevels)
            .UsingEntity<BiometricLevel>();
        //отношения многие ко многим
        builder.HasMany(x => x.Departments)
            .WithMany(x => x.AccessLevels)
            .UsingEntity<DepartmentLevel>();
        //отношения многие ко многим
        builder.HasMany(x => x.People)
            .WithMany(x => x.AccessLevels)
            .UsingEntity<PersonLevel>();
        //отношения многие ко многим
        builder.HasMany(x => x.Identifiers)
            .WithMany(x => x.AccessLevels)
            .UsingEntity<IdentifierLevel>();

        // This is the same relationship as in AccessPointsCfg, which adds the cascade delete on
        // AccessLevelId.
        builder.HasMany(x => x.AccessPoints)
            .WithOne(x => x.AccessLevel)
            .HasForeignKey(x => x.AccessLevelId);

        builder.Property(x => x.CreatedAt).HasDefaultValueSql("CURRENT_TIMESTAMP");
        // The default applies only on insert, so UpdatedAt is not refreshed by the database when a
        // row changes.
        builder.Property(x => x.UpdatedAt).HasDefaultValueSql("CURRENT_TIMESTAMP");

    }
}
