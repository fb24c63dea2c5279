/*
 * Maps the shift intervals of a timezone. The database fills in the serial number, name and
 * timestamps, and start and end are normalized to UTC. Each interval hangs off a Timezone's
 * ShiftSchedule and is deleted with it.
 */
using System;
using ixraren.data.am.module.models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace ixraren.data.am.module.db.configurations
{
    internal class TimezoneShiftworkIntervalConfiguration : IEntityTypeConfiguration<TimezoneShiftworkInterval>
    {
        public void Configure(EntityTypeBuilder<TimezoneShiftworkInterval> builder)
        {
            builder.HasKey(p => p.Id);

            // EF Core never writes this column and reads the database value back after every
            // insert or update.
            builder.Property(x => x.SerialId).ValueGeneratedOnAddOrUpdate();

            builder.Property(x => x.Name).HasDefaultValue("[Id]").ValueGeneratedOnAdd();

            // Guid.Empty is stored as NULL, and NULL reads back as Guid.Empty, so an unset
            // timezone leaves the foreign key column empty.
            builder.Property(x => x.TimezoneId)
                .HasConversion(
                    x => x != Guid.Empty ? x : null,
                    x => x ?? Guid.Empty);

            // Converted with ToUniversalTime both when written and when read, so start and end are
            // compared as UTC values.
            builder.Property(x => x.StartedAt).HasConversion(x => x.ToUniversalTime(), x => x.ToUniversalTime());

            builder.Property(x => x.EndedAt).HasConversion(x => x.ToUniversalTime(), x => x.ToUniversalTime());

            builder.HasOne(x => x.Timezone)
                .WithMany(x => x.ShiftSchedule)
                .HasForeignKey(x => x.TimezoneId)
                .OnDelete(DeleteBehavior.Cascade);

            builder.Property(x => x.CreatedAt).HasDefaultValueSql("CURRENT_TIMESTAMP");
            builder.Property(x => x.UpdatedAt).HasDefaultValueSql("CURRENT_TIMESTAMP");
        }
    }
}
