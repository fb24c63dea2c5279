/*
 * Maps the access point entity. Each point belongs to one timezone and one access level, and
 * deleting either parent deletes its points. The timezone is loaded with every access point query.
 */
namespace ixraren.data.am.module.db.configurations;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using ixraren.data.am.module.models;

internal class AccessPointsCfg : IEntityTypeConfiguration<AccessPoint>
{
    public void Configure(EntityTypeBuilder<AccessPoint> builder)
    {
        builder.HasKey(x => x.Id);
        builder.Property(x => x.Id).ValueGeneratedOnAdd();
        builder.Property(x => x.SerialId).ValueGeneratedOnAddOrUpdate();
        builder.Property(x => x.SerialId).ValueGeneratedOnAddOrUpdate();

        // Cascade means that deleting a timezone row also deletes every access point whose
        // TimezoneId refers to it.
        builder.HasOne(x => x.Timezone)
            .WithMany(x => x.AccessPoints)
            .HasForeignKey(x => x.TimezoneId)
            .OnDelete(DeleteBehavior.Cascade);
        // With AutoInclude, every AccessPoint query joins Timezone unless the query calls
        // IgnoreAutoIncludes.
        builder.Navigation(e => e.Timezone).AutoInclude(true);

       // Deleting an access level removes its access points. This matches the one-to-many link
       // declared in AccessLevelConfiguration.
       builder.HasOne(x => x.AccessLevel)
            .WithMany(x => x.AccessPoints)
            .HasForeignKey(x => x.AccessLevelId)
            .OnDelete(DeleteBehavior.Cascade);

        builder.Property(x => x.CreatedAt).HasDefaultValueSql("CURRENT_TIMESTAMP");
        builder.Property(x => x.UpdatedAt).HasDefaultValueSql("CURRENT_TIMESTAMP");
       
    }
}
