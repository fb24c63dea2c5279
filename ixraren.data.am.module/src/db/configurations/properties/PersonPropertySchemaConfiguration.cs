// db/configurations/properties/PersonPropertySchemaConfiguration.cs
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using ixraren.data.am.module.models;

namespace ixraren.data.am.module.db.configurations.properties
{
  /// <summary>
  /// Maps the schema that defines one kind of extended property for persons, placed under a
  /// PropertyCategory.
  /// </summary>
  class PersonPropertySchemaConfiguration: IEntityTypeConfiguration < PersonPropertySchema >
  {
    public void Configure (EntityTypeBuilder < PersonPropertySchema > builder)
    {
      builder.HasKey (p => p.Id);

      // SerialId is store-generated on insert and update, so EF never writes it and reloads it
      // after each save.
      builder.Property (x => x.SerialId)
      .ValueGeneratedOnAddOrUpdate ();

      // If the entity leaves these unset on insert, Description becomes empty and DefaultValue and
      // Constraint become the text "{}".
      builder.Property (x => x.Description)
      .HasDefaultValue ("");

      builder.Property (x => x.DefaultValue)
      .HasDefaultValue ("{}");

      builder.Property (x => x.Constraint)
      .HasDefaultValue ("{}");

      // Removing a category deletes its person schemas, and through them their PersonProperty
      // rows.
      builder.HasOne < PropertyCategory > (x => x.PropertyCategory)
      .WithMany (x => x.PersonPropertySchemas)
      .HasForeignKey (x => x.PropertyCategoryId)
      .OnDelete (DeleteBehavior.Cascade);

      // This mirrors the HasOne in PersonPropertyConfiguration; the cascade delete set there
      // applies to this same relationship.
      builder.HasMany < PersonProperty > (x => x.ExtendedParams)
      .WithOne (x => x.PropertySchema)
      .HasForeignKey (x => x.PropertySchemaId);

      builder.Property < DateTime > (x => x.CreatedAt)
      .HasDefaultValueSql ("CURRENT_TIMESTAMP");

      builder.Property < DateTime > (x => x.UpdatedAt)
      .HasDefaultValueSql ("CURRENT_TIMESTAMP");
    }
  }
}
