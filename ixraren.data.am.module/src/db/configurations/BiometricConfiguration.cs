/*
 * Maps the biometric entity. It sets generated keys, a database default for Name, ownership by a
 * person with cascade delete, the many-to-many link to access levels through BiometricLevel, and
 * timestamp defaults.
 */
namespace ixraren.data.am.module.db.configurations;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

using ixraren.data.am.module.models;

internal class BiometricConfiguration : IEntityTypeConfiguration<Biometric>
{
    public void Configure(EntityTypeBuilder<Biometric> builder)
    {
        builder.HasKey(x => x.Id);
        builder.Property(x => x.Id).ValueGeneratedOnAdd();
        builder.Property(x => x.SerialId).ValueGeneratedOnAddOrUpdate();
       
        // The database evaluates this SQL default only when an insert leaves Name out.
        builder.Property(x => x.Name).HasDefaultValueSql("[Id]");
        
        // Deleting a person deletes all of that person's biometric rows, and their BiometricLevel
        // links cascade in turn.
        builder.HasOne(x => x.Person)
           .WithMany(x => x.Biometrics)
           .HasForeignKey(x => x.PersonId)
           .OnDelete(DeleteBehavior.Cascade);

        //отношения многие ко многим
        builder.HasMany(x => x.AccessLevels)
            .WithMany(x => x.Biometrics)
            .UsingEntity<BiometricLevel>();

        builder.Property(x => x.CreatedAt).HasDefaultValueSql("CURRENT_TIMESTAMP");
        builder.Property(x => x.UpdatedAt).HasDefaultValueSql("CURRENT_TIMESTAMP");

    }
}
