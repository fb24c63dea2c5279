/*
 * Maps the join rows between biometrics and access levels. Each row pairs one biometric with one
 * access level, and it disappears when either side is deleted.
 */
namespace ixraren.data.am.module.db.configurations;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

using ixraren.data.am.module.models;

internal class BiometricLevelConfiguration : IEntityTypeConfiguration<BiometricLevel>
{
    public void Configure(EntityTypeBuilder<BiometricLevel> builder)
    {

        // The composite key lets a given biometric and access level be linked only once, so a
        // second identical pair fails on save.
        builder.HasKey(pp => new { pp.AccessLevelId, pp.BiometricId });

        builder.HasOne(pp => pp.Biometric)
        .WithMany(p => p.BiometricLevels)
        .HasForeignKey(pp => pp.BiometricId)
        .OnDelete(DeleteBehavior.Cascade);

        // The navigation on AccessLevel is BiometricsLevels, spelled as declared on that model.
        builder.HasOne(pp => pp.AccessLevel)
        .WithMany(p => p.BiometricsLevels)
        .HasForeignKey(pp => pp.AccessLevelId)
        .OnDelete(DeleteBehavior.Cascade);
    }
}
