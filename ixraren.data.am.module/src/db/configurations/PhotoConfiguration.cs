/*
 * Maps the photo entity for EF Core. It sets the key and store-generated columns and a one-to-one
 * link to its person, where Photo holds the foreign key PersonId.
 */
namespace ixraren.data.am.module.db.configurations;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

using ixraren.data.am.module.models;

internal class PhotoConfiguration : IEntityTypeConfiguration<Photo>
{
    public void Configure(EntityTypeBuilder<Photo> builder)
    {
        builder.HasKey(x => x.Id);
        builder.Property(x => x.Id).ValueGeneratedOnAdd();
        builder.Property(x => x.SerialId).ValueGeneratedOnAddOrUpdate();

        // A person has at most one photo; deleting the person deletes it.
        builder.HasOne(x => x.Person)
            .WithOne(x => x.Photo)
            .HasForeignKey<Photo>(x => x.PersonId)
            .OnDelete(DeleteBehavior.Cascade);

        // Both timestamps default on insert only, in the same way as the other configurations in
        // this folder.
        builder.Property(x => x.CreatedAt).HasDefaultValueSql("CURRENT_TIMESTAMP");
        builder.Property(x => x.UpdatedAt).HasDefaultValueSql("CURRENT_TIMESTAMP");
    }
}
