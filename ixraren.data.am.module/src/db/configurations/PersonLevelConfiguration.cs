namespace ixraren.data.am.module.db.configurations;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

using ixraren.data.am.module.models;

internal class PersonLevelConfiguration : IEntityTypeConfiguration<PersonLevel>
{
    public void Configure(EntityTypeBuilder<PersonLevel> builder)
    {
        // The composite key keeps each person and access level pair unique.
        builder.HasKey(pp => new { pp.AccessLevelId, pp.PersonId });

        // Deleting a person or an access level removes only the link rows.
        builder.HasOne(pp => pp.Person)
        .WithMany(p => p.PersonAccessLevels)
        .HasForeignKey(pp => pp.PersonId)
        .OnDelete(DeleteBehavior.Cascade);

        builder.HasOne(pp => pp.AccessLevel)
        .WithMany(p => p.PersonAccessLevels)
        .HasForeignKey(pp => pp.AccessLevelId)
        .OnDelete(DeleteBehavior.Cascade);
    }
}
