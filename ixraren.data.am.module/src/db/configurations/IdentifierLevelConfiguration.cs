/*
 * Maps the join rows between identifiers and access levels. The pair forms the key, and deleting
 * either side removes the row.
 */
namespace ixraren.data.am.module.db.configurations;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

using ixraren.data.am.module.models;

internal class IdentifierLevelConfiguration : IEntityTypeConfiguration<IdentifierLevel>
{
    public void Configure(EntityTypeBuilder<IdentifierLevel> builder)
    {

        // With the composite key, linking the same identifier to the same access level twice fails
        // on save.
        builder.HasKey(pp => new { pp.AccessLevelId, pp.IdentifierId });

        builder.HasOne(pp => pp.Identifier)
        .WithMany(p => p.IdentifierLevels)
        .HasForeignKey(pp => pp.IdentifierId)
        .OnDelete(DeleteBehavior.Cascade);

        // The navigation on AccessLevel is IdentifiersLevels. Deleting an access level removes
        // only these link rows.
        builder.HasOne(pp => pp.AccessLevel)
        .WithMany(p => p.IdentifiersLevels)
        .HasForeignKey(pp => pp.AccessLevelId)
        .OnDelete(DeleteBehavior.Cascade);
    }
}
