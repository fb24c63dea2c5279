/*
 * Maps vehicles: Id and SerialId come from value generation, the timestamps default in the
 * database, and each vehicle belongs to a Person through PersonId.
 */
using ixraren.data.am.module.models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace ixraren.data.am.module.db.configurations
{
    internal class VehicleConfiguration : IEntityTypeConfiguration<Vehicle>
    {
        public void Configure(EntityTypeBuilder<Vehicle> builder)
        {
            builder.HasKey(x => x.Id);

            builder.Property(x => x.Id).ValueGeneratedOnAdd();
            builder.Property(x => x.SerialId).ValueGeneratedOnAddOrUpdate();

            // Cascade: deleting a Person also deletes every vehicle whose PersonId points to it.
            builder.HasOne(x => x.Person)
                .WithMany(x => x.Vehicles)
                .HasForeignKey(x => x.PersonId)
                .OnDelete(DeleteBehavior.Cascade);

            // These defaults apply only on insert; nothing here refreshes UpdatedAt on later
            // updates.
            builder.Property(x => x.CreatedAt).HasDefaultValueSql("CURRENT_TIMESTAMP");
            builder.Property(x => x.UpdatedAt).HasDefaultValueSql("CURRENT_TIMESTAMP");
        }
    }
}
