using ixraren.data.am.module.models;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace ixraren.data.am.module.db.configurations;

struct RegionPersonConfiguration : Microsoft.EntityFrameworkCore.IEntityTypeConfiguration<RegionPersonLink>
{
    public void Configure(EntityTypeBuilder<RegionPersonLink> builder)
    {
        // The link is keyed on its own Id rather than on the person and region pair.
        builder.HasKey(pp => new { pp.Id });

        // One-to-one relationships: each person and each region can appear in at most one link.
        builder.HasOne(pp => pp.Person)
               .WithOne()
               .HasForeignKey<RegionPersonLink>(pp => pp.PersonId);

        builder.HasOne(pp => pp.Region)
               .WithOne()
               .HasForeignKey<RegionPersonLink>(pp => pp.RegionId);

        // The database fills this value when the insert leaves it unset.
        builder.Property(pp => pp.PassageTime)
               .HasDefaultValueSql("CURRENT_TIMESTAMP");
    }
}
