// db/configurations/properties/LevelPropertySchemaConfiguration.cs
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using ixraren.data.am.module.models;

namespace ixraren.data.am.module.db.configurations.properties
{
  /// <summary>
  /// Maps the schema that defines one kind of extended property for access levels, placed under a
  /// PropertyCategory.
  /// </summary>
  class LevelPropertySchemaConfiguration: IEntityTypeConfiguration < LevelPropertySchema >
  {
    public void Configure (EntityTypeBuilder < LevelPropertySchema > builder)
    {
      builder.HasKey (p => p.Id);

      // SerialId is marked as store-generated on insert and update, so EF reads it back after each
      // save and does not write it.
      builder.Property (x => x.SerialId)
      .ValueGeneratedOnAddOrUpdate ();

      // If the entity leaves these unset on insert, the database stores an empty Description and
      // the text "{}" for DefaultValue and Constraint.
      builder.Property (x => x.Description)
      .HasDefaultValue ("");

      builder.Property (x => x.DefaultValue)
      .HasDefaultValue ("{}");

      builder.Property (x => x.Constraint)
      .HasDefaultValue ("{}");

      // Removing a category deletes its level schemas, which in turn delete their LevelProperty
      // rows.
      builder.HasOne < PropertyCategory > (x => x.PropertyCategory)
      .WithMany (x => x.LevelPropertySchemas)
      .HasForeignKey (x => x.PropertyCategoryId)
      .OnDelete (DeleteBehavior.Cascade);

      // This is the same relationship that LevelPropertyConfiguration declares with HasOne, seen
      // from this side, so the cascade set there still applies.
      builder.HasMany < LevelProperty > (x => x.ExtendedParams)
      .WithOne (x => x.PropertySchema)
      .HasForeignKey (x => x.PropertySchemaId);

      builder.Property < DateTime > (x => x.CreatedAt)
      .HasDefaultValueSql ("CURRENT_TIMESTAMP");

      builder.Property < DateTime > (x => x.UpdatedAt)
      .HasDefaultValueSql ("CURRENT_TIMESTAMP");
    }
  }
}
