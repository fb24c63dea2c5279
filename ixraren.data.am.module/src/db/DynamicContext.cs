/*
 * EF Core context that owns one entity set, DynamicChanges, built from options supplied by the
 * caller. DateTime values pass through AmContext.UtcConverter, and the model gives the entity a
 * key on Id and a database default for CreatedAt.
 */
namespace ixraren.data.am.module.db;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;


using ixraren.data.am.module.models;
using ixraren.data.am.module.services;
using ixraren.data.am.module.db.configurations;

/// <summary>
/// Контекст для работы с меняющимися данными (даннми которые могут происходить смелие изменения структуры таблиц)
/// </summary>
internal class DynamicContext : DbContext
{
    /// <summary>
    /// This is a field, not a property, so EF Core does not fill it in. The constructor assigns it
    /// from Set&lt;DynamicChanges&gt;().
    /// </summary>
    internal DbSet<DynamicChanges> DynamicChanges;
    public DynamicContext(DbContextOptions<DynamicContext> options) : base(options)
    {
        DynamicChanges = Set<DynamicChanges>();
    }

    /// <summary>
    /// This only defers to the base class, so all provider settings come from the injected options.
    /// </summary>
    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        base.OnConfiguring(optionsBuilder);
    }


    // Times go to PostgreSQL as UTC, as in AmContext.
    protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
        => configurationBuilder.Properties<DateTime>().HaveConversion<AmContext.UtcConverter>();

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<DynamicChanges>(x =>
        {
            x.HasKey(x => x.Id);
            // The database fills CreatedAt from CURRENT_TIMESTAMP when an insert leaves the column
            // out.
            x.Property(x => x.CreatedAt).HasDefaultValueSql("CURRENT_TIMESTAMP");
        });
        // This second block configures the same entity type again and restates the same key, so EF
        // Core merges it with the first block.
        modelBuilder.Entity<DynamicChanges>(x =>
        {
            x.HasKey(x => x.Id);
        });

        base.OnModelCreating(modelBuilder);
    }
}
