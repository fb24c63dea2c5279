/*
 * Entity Framework Core context for the configuration and template entities. The database provider
 * and connection come only from the options passed to the constructor, because OnConfiguring adds
 * nothing. Keys and generated columns are set by the two Cfg structs applied in OnModelCreating.
 */
using ixraren.boilerplate.common;

using ixraren.data.em.module.models;
using ixraren.data.em.module.db.configurations;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

using ixraren.data.em.module;
using ixraren.data.em.module.db;

namespace ixraren.data.em.module.db;

internal class EmContext : DbContext
{
    public DbSet<Configuration> Configurations { get; set; }
    public DbSet<Template> Templates { get; set; }

    public EmContext(DbContextOptions<EmContext> options)
        : base(options)
    {
        Configurations = Set<Configuration>();
        Templates = Set<Template>();
    }

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        base.OnConfiguring(optionsBuilder);

    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // These structs set keys and generated columns on top of the attribute mappings on the
        // entity classes.
        modelBuilder.ApplyConfiguration(new ConfigurationCfg());
        modelBuilder.ApplyConfiguration(new TemplateCfg());

        base.OnModelCreating(modelBuilder);
    }
}
