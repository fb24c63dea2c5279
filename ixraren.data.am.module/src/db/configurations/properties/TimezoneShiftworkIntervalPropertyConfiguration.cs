// db/configurations/properties/TimezoneShiftworkIntervalPropertyConfiguration.cs
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using ixraren.data.am.module.models;

namespace ixraren.data.am.module.db.configurations.properties
{
  /// <summary>
  /// Value rows for shift-work intervals: one per interval and schema, removed when either side
  /// is deleted.
  /// </summary>
  class TimezoneShiftworkIntervalPropertyConfiguration: IEntityTypeConfiguration < TimezoneShiftworkIntervalProperty >
  {
    public void Configure (EntityTypeBuilder < TimezoneShiftworkIntervalProperty > builder)
    {
      // Composite key permits only one value per entry per schema.
      builder.HasKey (x => new { x.EntryId, x.PropertySchemaId });

      builder.HasOne < TimezoneShiftworkInterval > (x => x.TimezoneShiftworkInterval)
      .WithMany (x => x.ExtendedParams)
      .HasForeignKey (x => x.EntryId)
      .OnDelete (DeleteBehavior.Cascade);

      builder.HasOne < TimezoneShiftworkIntervalPropertySchema > (x => x.PropertySchema)
      .WithMany (x => x.ExtendedParams)
      .HasForeignKey (x => x.PropertySchemaId)
      .OnDelete (DeleteBehavior.Cascade);

      // Insert-time defaults only; UpdatedAt must be set by code on change.
      builder.Property < DateTime > (x => x.CreatedAt)
      .HasDefaultValueSql ("CURRENT_TIMESTAMP");

      builder.Property < DateTime > (x => x.UpdatedAt)
      .HasDefaultValueSql ("CURRENT_TIMESTAMP");
    }
  }
}
