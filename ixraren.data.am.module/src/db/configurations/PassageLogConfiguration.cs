/*
 * Maps the passage log entity for Entity Framework Core. It sets the key and the store-generated
 * columns, the relations to a person and to the entry and exit regions, and a database default for
 * the creation time.
 */
namespace ixraren.data.am.module.db.configurations;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

using ixraren.data.am.module.models;

internal class PassageLogConfiguration : IEntityTypeConfiguration<PassageLog>
{
    public void Configure(EntityTypeBuilder<PassageLog> builder)
    {
        builder.HasKey(x => x.Id);
        builder.Property(x => x.Id).ValueGeneratedOnAdd();
        // Id is generated on insert. SerialId is marked as produced by the database on both insert
        // and update, so EF reads it back and never writes it.
        builder.Property(x => x.SerialId).ValueGeneratedOnAddOrUpdate();

        // Deleting a person deletes their passages; deleting a region only clears it in them.
        builder.HasOne(x => x.Person)
            .WithMany()
            .HasForeignKey(x => x.PersonId)
            .OnDelete(DeleteBehavior.Cascade);

        // Entry and exit are two separate relations to the region table. WithMany() has no
        // argument, so neither has a navigation back from Region.
        builder.HasOne(x => x.RegionPassIn)
            .WithMany()
            .HasForeignKey(x => x.RegionPassInId)
            .OnDelete(DeleteBehavior.SetNull);

        builder.HasOne(x => x.RegionPassOut)
            .WithMany()
            .HasForeignKey(x => x.RegionPassOutId)
            .OnDelete(DeleteBehavior.SetNull);

        // The database fills CreatedAt when an insert leaves the property at its default value.
        builder.Property(x => x.CreatedAt).HasDefaultValueSql("CURRENT_TIMESTAMP");
    }
}
