// db/configurations/properties/LevelPropertyConfiguration.cs
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using ixraren.data.am.module.models;

namespace ixraren.data.am.module.db.configurations.properties
{
  /// <summary>
  /// Maps LevelProperty as the link row between an AccessLevel and a LevelPropertySchema.
  /// </summary>
  class LevelPropertyConfiguration: IEntityTypeConfiguration < LevelProperty >
  {
    public void Configure (EntityTypeBuilder < LevelProperty > builder)
    {
      // With this composite key, an access level can have at most one row per schema, so a second
      // row for the same pair is rejected.
      builder.HasKey (x => new { x.EntryId, x.PropertySchemaId });

      // Deleting an AccessLevel also deletes its property rows.
      builder.HasOne < AccessLevel > (x => x.AccessLevel)
      .WithMany (x => x.ExtendedParams)
      .HasForeignKey (x => x.EntryId)
      .OnDelete (DeleteBehavior.Cascade);

      // Deleting a schema also removes every row that uses it, so deletes reach this table from
      // both parents.
      builder.HasOne < LevelPropertySchema > (x => x.PropertySchema)
      .WithMany (x => x.ExtendedParams)
      .HasForeignKey (x => x.PropertySchemaId)
      .OnDelete (DeleteBehavior.Cascade);

      // The database fills these on insert when the entity leaves them at default(DateTime); this
      // mapping does not refresh UpdatedAt on later updates.
      builder.Property < DateTime > (x => x.CreatedAt)
      .HasDefaultValueSql ("CURRENT_TIMESTAMP");

      builder.Property < DateTime > (x => x.UpdatedAt)
      .HasDefaultValueSql ("CURRENT_TIMESTAMP");
    }
  }
}
