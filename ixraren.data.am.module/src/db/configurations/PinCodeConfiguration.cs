/*
 * Sets only the key, the store-generated SerialId and the timestamp defaults for pin codes. Their
 * relation to a person is mapped in PersonConfiguration.
 */
namespace ixraren.data.am.module.db.configurations;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

using ixraren.data.am.module.models;

internal class PinCodeConfiguration : IEntityTypeConfiguration<PinCode>
{
    public void Configure(EntityTypeBuilder<PinCode> builder)
    {
        // Id is generated on insert. SerialId is read back after every insert and update.
        builder.HasKey(x => x.Id);
        builder.Property(x => x.Id).ValueGeneratedOnAdd();
        builder.Property(x => x.SerialId).ValueGeneratedOnAddOrUpdate();

        builder.Property(x => x.CreatedAt).HasDefaultValueSql("CURRENT_TIMESTAMP");
        builder.Property(x => x.UpdatedAt).HasDefaultValueSql("CURRENT_TIMESTAMP");
    }
}
