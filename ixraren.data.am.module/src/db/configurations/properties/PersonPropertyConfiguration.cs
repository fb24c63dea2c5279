// db/configurations/properties/PersonPropertyConfiguration.cs
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using ixraren.data.am.module.models;

namespace ixraren.data.am.module.db.configurations.properties
{
  /// <summary>
  /// Maps PersonProperty as the link row between a Person and a PersonPropertySchema.
  /// </summary>
  class PersonPropertyConfiguration: IEntityTypeConfiguration < PersonProperty >
  {
    public void Configure (EntityTypeBuilder < PersonProperty > builder)
    {
      // With this composite key, a person can have at most one row for each schema, so a duplicate
      // pair is rejected on insert.
      builder.HasKey (x => new { x.EntryId, x.PropertySchemaId });

      // Deleting a Person also deletes its property rows.
      builder.HasOne < Person > (x => x.Person)
      .WithMany (x => x.ExtendedParams)
      .HasForeignKey (x => x.EntryId)
      .OnDelete (DeleteBehavior.Cascade);

      // Deleting a schema removes every person's row for it, so deletes reach this table from both
      // parents.
      builder.HasOne < PersonPropertySchema > (x => x.PropertySchema)
      .WithMany (x => x.ExtendedParams)
      .HasForeignKey (x => x.PropertySchemaId)
      .OnDelete (DeleteBehavior.Cascade);

      // The database sets these on insert only when the entity leaves them at default(DateTime);
      // this mapping does not refresh UpdatedAt.
      builder.Property < DateTime > (x => x.CreatedAt)
      .HasDefaultValueSql ("CURRENT_TIMESTAMP");

      builder.Property < DateTime > (x => x.UpdatedAt)
      .HasDefaultValueSql ("CURRENT_TIMESTAMP");
    }
  }
}
