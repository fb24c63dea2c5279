/*
 * Maps the person-to-region link for Entity Framework Core: a single Id key, a one-to-one tie to
 * the person through PersonId, a many-to-one tie to a region with no back collection, and a
 * database-side default for PassageTime.
 */
using ixraren.data.am.module.models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace ixraren.data.am.module.db.configurations;

struct RegionPersonConfiguration : Microsoft.EntityFrameworkCore.IEntityTypeConfiguration<RegionPersonLink>
{
    public void Configure(EntityTypeBuilder<RegionPersonLink> builder)
    {
        builder.HasKey(pp => new { pp.Id });

        // Each person appears in at most one link; a region holds any number of people.
        builder.HasOne(pp => pp.Person)
               .WithOne(p => p.RegionPersonLink)
               .HasForeignKey<RegionPersonLink>(pp => pp.PersonId);

        builder.HasOne(pp => pp.Region)
               .WithMany()
               .HasForeignKey(pp => pp.RegionId);

        builder.Property(pp => pp.PassageTime)
               .HasDefaultValueSql("CURRENT_TIMESTAMP");
    }
}
