/*
 * Maps the join rows between departments and access levels. The pair forms the key, and deleting
 * either side removes the row.
 */
namespace ixraren.data.am.module.db.configurations;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

using ixraren.data.am.module.models;

internal class DepartmentLevelConfiguration : IEntityTypeConfiguration<DepartmentLevel> {
    public void Configure(EntityTypeBuilder<DepartmentLevel> builder)
    {

        // The composite key means a department and access level pair can exist only once, so a
        // duplicate link is rejected on save.
        builder.HasKey(pp => new { pp.AccessLevelId, pp.DepartmentId });

        builder.HasOne(pp => pp.Department)
        .WithMany(p => p.DepartmentLevels)
        .HasForeignKey(pp => pp.DepartmentId)
        .OnDelete(DeleteBehavior.Cascade);
       
        // Deleting an access level removes its department links but not the departments
        // themselves.
        builder.HasOne(pp => pp.AccessLevel)
        .WithMany(p => p.DepartmentLevels)
        .HasForeignKey(pp => pp.AccessLevelId)
        .OnDelete(DeleteBehavior.Cascade);
    }
}
