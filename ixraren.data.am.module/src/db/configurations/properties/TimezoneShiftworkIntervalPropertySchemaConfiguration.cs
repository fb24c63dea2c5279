// db/configurations/properties/TimezoneShiftworkIntervalPropertySchemaConfiguration.cs
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using ixraren.data.am.module.models;

namespace ixraren.data.am.module.db.configurations.properties
{
  /// <summary>
  /// Field definitions for shift-work intervals, grouped under a category.
  /// </summary>
  class TimezoneShiftworkIntervalPropertySchemaConfiguration: IEntityTypeConfiguration < TimezoneShiftworkIntervalPropertySchema >
  {
    /// <summary>
    /// EF Core applies this while it builds the model, so the defaults below reach the database
    /// through the generated schema.
    /// </summary>
    public void Configure (EntityTypeBuilder < TimezoneShiftworkIntervalPropertySchema > builder)
    {
      builder.HasKey (p => p.Id);

      // SerialId is marked as set by the database on insert and update, so EF Core reads the
      // stored number back after saving.
      builder.Property (x => x.SerialId)
      .ValueGeneratedOnAddOrUpdate ();

      builder.Property (x => x.Description)
      .HasDefaultValue ("");

      // When DefaultValue is null on insert, EF Core omits the column and the database stores
      // "{}"; Constraint below works the same way.
      builder.Property (x => x.DefaultValue)
      .HasDefaultValue ("{}");

      builder.Property (x => x.Constraint)
      .HasDefaultValue ("{}");

      // Deleting a category removes these schemas and, through them, all their values.
      builder.HasOne < PropertyCategory > (x => x.PropertyCategory)
      .WithMany (x => x.TimezoneShiftworkIntervalPropertySchemas)
      .HasForeignKey (x => x.PropertyCategoryId)
      .OnDelete (DeleteBehavior.Cascade);

      // Cascade for values is configured in TimezoneShiftworkIntervalPropertyConfiguration.
      builder.HasMany < TimezoneShiftworkIntervalProperty > (x => x.ExtendedParams)
      .WithOne (x => x.PropertySchema)
      .HasForeignKey (x => x.PropertySchemaId);

      // A CreatedAt left at default(DateTime) is omitted on insert, so PostgreSQL fills in the
      // current time; UpdatedAt below works the same way.
      builder.Property < DateTime > (x => x.CreatedAt)
      .HasDefaultValueSql ("CURRENT_TIMESTAMP");

      builder.Property < DateTime > (x => x.UpdatedAt)
      .HasDefaultValueSql ("CURRENT_TIMESTAMP");
    }
  }
}
