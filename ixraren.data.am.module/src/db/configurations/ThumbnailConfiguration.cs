/*
 * Maps thumbnails for EF Core. A thumbnail has two one-to-one links, one to a person and one to a
 * photo, and it holds the foreign key for each.
 */
namespace ixraren.data.am.module.db.configurations;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

using ixraren.data.am.module.models;

internal class ThumbnailConfiguration : IEntityTypeConfiguration<ThumbnailPhoto>
{
    public void Configure(EntityTypeBuilder<ThumbnailPhoto> builder)
    {
        builder.HasKey(x => x.Id);
        builder.Property(x => x.Id).ValueGeneratedOnAdd();
        builder.Property(x => x.SerialId).ValueGeneratedOnAddOrUpdate();

        // One thumbnail per person and per photo; deleting either deletes the thumbnail.
        builder.HasOne(x => x.Person)
            .WithOne(x => x.Thumbnail)
            .HasForeignKey<ThumbnailPhoto>(x => x.PersonId)
            .OnDelete(DeleteBehavior.Cascade);

        // With both links cascading, deleting a person can reach a thumbnail two ways: directly,
        // and through the person's photo, which cascades too.
        builder.HasOne(x => x.Photo)
            .WithOne(x => x.Thumbnail)
            .HasForeignKey<ThumbnailPhoto>(x => x.PhotoId)
            .OnDelete(DeleteBehavior.Cascade);

        // Both timestamps default on insert only.
        builder.Property(x => x.CreatedAt).HasDefaultValueSql("CURRENT_TIMESTAMP");
        builder.Property(x => x.UpdatedAt).HasDefaultValueSql("CURRENT_TIMESTAMP");
    }
}
