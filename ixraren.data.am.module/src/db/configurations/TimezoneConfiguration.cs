namespace ixraren.data.am.module.db.configurations;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

using ixraren.data.am.module.models;

internal class TimezoneConfiguration : IEntityTypeConfiguration<Timezone>
{
    public void Configure(EntityTypeBuilder<Timezone> builder)
    {
        builder.HasKey(x => x.Id);
        builder.Property(x => x.Id).ValueGeneratedOnAdd();
        builder.Property(x => x.SerialId).ValueGeneratedOnAddOrUpdate();

        // Deleting a time zone deletes its weekly intervals; shift intervals are configured in
        // TimezoneShiftworkIntervalConfiguration.
        builder.HasMany(x => x.WeeklySchedule)
            .WithOne(x => x.Timezone)
            .HasForeignKey(x => x.TimezoneId)
            .OnDelete(DeleteBehavior.Cascade);

        // The timestamps have getters only, so they are mapped here and only ever filled by
        // PostgreSQL.
        builder.Property(x => x.CreatedAt).HasDefaultValueSql("CURRENT_TIMESTAMP");
        builder.Property(x => x.UpdatedAt).HasDefaultValueSql("CURRENT_TIMESTAMP");
    }
}
