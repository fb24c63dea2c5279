// db/configurations/properties/PropertyCategoryConfiguration.cs
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using ixraren.data.am.module.models;

namespace ixraren.data.am.module.db.configurations.properties
{
  /// <summary>
  /// Maps PropertyCategory as the shared parent of seven kinds of property schema: department,
  /// person, timezone, timezone interval, shiftwork interval, level and access point.
  /// </summary>
  class PropertyCategoryConfiguration: IEntityTypeConfiguration < PropertyCategory >
  {
    public void Configure (EntityTypeBuilder < PropertyCategory > builder)
    {
      builder.HasKey (p => p.Id);

      // The store generates SerialId on insert and update, so EF does not send it and reads it
      // back after saving.
      builder.Property (x => x.SerialId)
      .ValueGeneratedOnAddOrUpdate ();

      // Each HasMany here is the same relationship that the schema side declares with HasOne and
      // PropertyCategoryId; this side does not set delete behaviour.
      builder.HasMany (x => x.DepartmentPropertySchemas)
      .WithOne (x => x.PropertyCategory)
      .HasForeignKey (x => x.PropertyCategoryId);

      // The person, timezone interval and level schema configurations set this relationship to
      // cascade, so deleting a category removes those schemas and their property rows.
      builder.HasMany (x => x.PersonPropertySchemas)
      .WithOne (x => x.PropertyCategory)
      .HasForeignKey (x => x.PropertyCategoryId);

      builder.HasMany (x => x.TimezonePropertySchemas)
      .WithOne (x => x.PropertyCategory)
      .HasForeignKey (x => x.PropertyCategoryId);

      builder.HasMany (x => x.TimezoneIntervalPropertySchemas)
      .WithOne (x => x.PropertyCategory)
      .HasForeignKey (x => x.PropertyCategoryId);

      builder.HasMany (x => x.TimezoneShiftworkIntervalPropertySchemas)
      .WithOne (x => x.PropertyCategory)
      .HasForeignKey (x => x.PropertyCategoryId);

      builder.HasMany (x => x.LevelPropertySchemas)
      .WithOne (x => x.PropertyCategory)
      .HasForeignKey (x => x.PropertyCategoryId);

      // Every schema type uses a column named PropertyCategoryId, but each is a separate foreign
      // key on its own table.
      builder.HasMany (x => x.AccessPointPropertySchemas)
      .WithOne (x => x.PropertyCategory)
      .HasForeignKey (x => x.PropertyCategoryId);
    }
  }
}
