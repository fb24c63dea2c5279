/*
 * Maps the department entity as a tree. Each department may have a parent through DepartmentId and
 * keeps its children in Departments. It links to access levels through DepartmentLevel and to
 * ExtendedParams through EntryId. WhoCreated is written once at insert.
 */
namespace ixraren.data.am.module.db.configurations;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

using ixraren.data.am.module.models;


internal class DepartmentConfiguration : IEntityTypeConfiguration<Department>
{
    public void Configure(EntityTypeBuilder<Department> builder)
    {
        builder.HasKey(x => x.Id);
        builder.Property(x => x.Id).ValueGeneratedOnAdd();
        builder.Property(x => x.SerialId).ValueGeneratedOnAddOrUpdate();

        // This is a self-reference. Deleting a department cascades to its children, then to their
        // children, so the whole subtree goes.
        builder.HasOne<Department>(x => x.Parent)
            .WithMany(x => x.Departments)
            .HasForeignKey(x => x.DepartmentId)
            .OnDelete(DeleteBehavior.Cascade);

        //отношения многие ко многим
        builder.HasMany(x => x.AccessLevels)
            .WithMany(x => x.Departments)
            .UsingEntity<DepartmentLevel>();


        // ExtendedParams rows point back to their department through EntryId.
        builder.HasMany(x => x.ExtendedParams)
            .WithOne(x => x.Department)
            .HasForeignKey(x => x.EntryId);


        // With Ignore after save, updates never write WhoCreated, so the value stored at insert
        // stays even if the property is changed later.
        builder.Property(x => x.WhoCreated).Metadata.SetAfterSaveBehavior(Microsoft.EntityFrameworkCore.Metadata.PropertySaveBehavior.Ignore);


        builder.Property(x => x.CreatedAt).HasDefaultValueSql("CURRENT_TIMESTAMP");
        builder.Property(x => x.UpdatedAt).HasDefaultValueSql("CURRENT_TIMESTAMP");
    }
}
