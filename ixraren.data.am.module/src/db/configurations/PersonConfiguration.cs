/*
 * Maps the person entity for EF Core. It sets the key and store-generated columns, the department
 * that owns each person, the person's pin codes, and database defaults for both timestamps.
 */
namespace ixraren.data.am.module.db.configurations;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

using ixraren.data.am.module.models;

internal class PersonConfiguration : IEntityTypeConfiguration<Person>
{
    public void Configure(EntityTypeBuilder<Person> builder)
    {
        builder.HasKey(x => x.Id);
        builder.Property(x => x.Id).ValueGeneratedOnAdd();
        builder.Property(x => x.SerialId).ValueGeneratedOnAddOrUpdate();

        // Deleting a department deletes its people.
        builder.HasOne(x => x.Department)
            .WithMany(x => x.People)
            .HasForeignKey(x => x.DepartmentId)
            .OnDelete(DeleteBehavior.Cascade);

        // Person.PinCodes and PinCode.Person are the two ends of this one relation, which is why
        // PinCodeConfiguration declares no relation. Deleting a person also deletes their pin
        // codes.
        builder.HasMany(x => x.PinCodes)
            .WithOne(x => x.Person)
            .HasForeignKey(x => x.PersonId)
            .OnDelete(DeleteBehavior.Cascade);

        // Timestamps are set by PostgreSQL on insert.
        builder.Property(x => x.CreatedAt).HasDefaultValueSql("CURRENT_TIMESTAMP");
        // UpdatedAt gets its default only on insert. Nothing in this configuration changes it on
        // update.
        builder.Property(x => x.UpdatedAt).HasDefaultValueSql("CURRENT_TIMESTAMP");
    }
}
