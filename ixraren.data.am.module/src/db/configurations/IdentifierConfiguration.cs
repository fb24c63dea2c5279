/*
 * Maps the identifier entity. It sets generated keys, a database default for Name, ownership by a
 * person with cascade delete, the many-to-many link to access levels through IdentifierLevel, and
 * timestamp defaults.
 */
namespace ixraren.data.am.module.db.configurations;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

using ixraren.data.am.module.models;

internal class IdentifierConfiguration : IEntityTypeConfiguration<Identifier>
{

    public void Configure(EntityTypeBuilder<Identifier> builder)
    {
        builder.HasKey(x => x.Id);
        builder.Property(x => x.Id).ValueGeneratedOnAdd();
        builder.Property(x => x.SerialId).ValueGeneratedOnAddOrUpdate();

        // The database applies this default expression only when an insert leaves Name out.
        builder.Property(x => x.Name).HasDefaultValueSql("[Id]");
       
        // Deleting a person deletes that person's identifiers, and their IdentifierLevel rows
        // cascade in turn.
        builder.HasOne(x => x.Person)
           .WithMany(x => x.Identifiers)
           .HasForeignKey(x => x.PersonId)
           .OnDelete(DeleteBehavior.Cascade);

        //отношения многие ко многим
        builder.HasMany(x => x.AccessLevels)
            .WithMany(x => x.Identifiers)
            .UsingEntity<IdentifierLevel>();
      
        builder.Property(x => x.CreatedAt).HasDefaultValueSql("CURRENT_TIMESTAMP");
        builder.Property(x => x.UpdatedAt).HasDefaultValueSql("CURRENT_TIMESTAMP");

    }
}
