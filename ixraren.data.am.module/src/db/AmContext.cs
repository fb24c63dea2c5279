/*
 * Maps the module's entities onto a PostgreSQL database through Entity Framework Core. The
 * constructor receives the database options and an entity flag registry. Each DbSet property
 * fetches the context's set for one entity type whenever it is read. OnModelCreating applies one
 * configuration class per entity, level link, property schema and property table.
 * ConfigureConventions adds a DateTime converter so that every DateTime property is stored as UTC.
 */
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.flags;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace ixraren.data.am.module.db;

/// <summary>
/// The context is internal, so only this module can open it. Its sets are reached through the
/// properties below. Each property calls Set&lt;T&gt;() on every read instead of holding a field,
/// so the same per-context set comes back each time and no set can be left unassigned.
/// </summary>
internal class AmContext : DbContext
{
    // TABLE: am_t_department_d
    public DbSet<Department> Departments => Set<Department>();

    // TABLE: am_t_person_d
    public DbSet<Person> People => Set<Person>();

    // TABLE: am_s_access_levels_d
    public DbSet<AccessLevel> Levels => Set<AccessLevel>();

    // TABLE: am_t_biometric_d
    public DbSet<Biometric> Biometrics => Set<Biometric>();

    // TABLE: am_r_biometric_level_w
    public DbSet<BiometricLevel> BiometricLevels => Set<BiometricLevel>();

    // TABLE: am_s_access_points_d
    public DbSet<AccessPoint> AccessPoints => Set<AccessPoint>();

    // TABLE: am_s_time_profiles_d
    public DbSet<Timezone> Timezones => Set<Timezone>();

    // TABLE: am_s_time_profiles_d
    public DbSet<TimezoneInterval> TimezoneIntervals => Set<TimezoneInterval>();

    // TABLE: am_s_time_profiles_d
    public DbSet<TimezoneShiftworkInterval> TimezoneShiftworkIntervals => Set<TimezoneShiftworkInterval>();

    // TABLE: am_t_vehicle_d
    public DbSet<Vehicle> Vehicles => Set<Vehicle>();

    // TABLE: am_t_identifier_d
    public DbSet<Identifier> Identifiers => Set<Identifier>();

    // TABLE: am_t_photo_w
    public DbSet<Photo> Photos => Set<Photo>();

    // TABLE: am_t_thumbnail_x
    public DbSet<ThumbnailPhoto> Thumbnails => Set<ThumbnailPhoto>();

    // TABLE: am_t_pin_codes_d
    public DbSet<PinCode> PinCodes => Set<PinCode>();

    // TABLE: am_s_regions_d
    public DbSet<Region> Regions => Set<Region>();

    // TABLE: am_r_department_level_w
    public DbSet<DepartmentLevel> DepartmentLevel => Set<DepartmentLevel>();

    // TABLE: am_r_person_level_w
    public DbSet<PersonLevel> PersonLevel => Set<PersonLevel>();

    // TABLE: am_r_identifier_level_w
    public DbSet<IdentifierLevel> IdentifierLevel => Set<IdentifierLevel>();

    // TABLE: am_s_categories_d
    public DbSet<PropertyCategory> PropertyCategories => Set<PropertyCategory>();

    // TABLE: am_h_passage_logs_h
    public DbSet<PassageLog> PassageLogs => Set<PassageLog>();

    // TABLE: am_l_regions_persons_q
    public DbSet<RegionPersonLink> RegionPersonLinks => Set<RegionPersonLink>();

    public DbSet<PropertyScheme> PropertySchemes => Set<PropertyScheme>();


    #region " PROPERTIES "
    #region " SCHEMAS "

    // TABLE: am_s_department_properties_d
    public DbSet<DepartmentPropertySchema> DepartmentPropertySchemas => Set<DepartmentPropertySchema>();

    // TABLE: am_s_person_properties_d
    public DbSet<PersonPropertySchema> PersonPropertySchemas => Set<PersonPropertySchema>();

    // TABLE: am_s_identifier_properties_d
    public DbSet<IdentifierPropertySchema> IdentifierPropertySchemas => Set<IdentifierPropertySchema>();

    // TABLE: am_s_time_profile_properties_d
    public DbSet<TimezonePropertySchema> TimezonePropertySchemas => Set<TimezonePropertySchema>();

    // TABLE: am_s_time_interval_properties_d
    public DbSet<TimezoneIntervalPropertySchema> TimezoneIntervalPropertySchemas => Set<TimezoneIntervalPropertySchema>();

    // TABLE: am_s_time_shiftwork_properties_d
    public DbSet<TimezoneShiftworkIntervalPropertySchema> TimezoneShiftworkIntervalPropertySchemas => Set<TimezoneShiftworkIntervalPropertySchema>();

    // TABLE: am_s_access_level_properties_d
    public DbSet<LevelPropertySchema> LevelPropertySchemas => Set<LevelPropertySchema>();

    // TABLE: am_s_access_point_properties_d
    public DbSet<AccessPointPropertySchema> AccessPointPropertySchemas => Set<AccessPointPropertySchema>();

    #endregion

    #region " PROPERTIES "

    // TABLE: am_t_department_properties_x
    public DbSet<DepartmentProperty> DepartmentProperties => Set<DepartmentProperty>();

    // TABLE: am_t_person_properties_x
    public DbSet<PersonProperty> PersonProperties => Set<PersonProperty>();

    // TABLE: am_t_identifier_properties_x
    public DbSet<IdentifierProperty> IdentifierProperties => Set<IdentifierProperty>();

    // TABLE: am_t_time_profile_properties_x
    public DbSet<TimezoneProperty> TimezoneProperties => Set<TimezoneProperty>();

    // TABLE: am_t_time_interval_properties_x
    public DbSet<TimezoneIntervalProperty> TimezoneIntervalProperties => Set<TimezoneIntervalProperty>();

    // TABLE: am_t_time_shiftwork_properties_x
    public DbSet<TimezoneShiftworkIntervalProperty> TimezoneShiftworkIntervalProperties => Set<TimezoneShiftworkIntervalProperty>();

    // TABLE: am_t_access_level_properties_x
    public DbSet<LevelProperty> LevelProperties => Set<LevelProperty>();

    // TABLE: am_t_access_point_properties_x
    public DbSet<AccessPointProperty> AccessPointProperties => Set<AccessPointProperty>();

    #endregion
    #endregion



    /// <summary>
    /// Read-only after construction. It is the flag registry given to the constructor, exposed so
    /// that code holding the context can reach it. Nothing in this class reads it.
    /// </summary>
    internal IEntityFlagRegistry Flags { get; }

    /// <summary>
    /// Both arguments come from the caller, usually a dependency injection container. The options
    /// carry the provider and connection settings, which is why OnConfiguring adds nothing of its
    /// own.
    /// </summary>
    public AmContext(
        DbContextOptions<AmContext> options,
        IEntityFlagRegistry flags
    ) : base(options)
    {
        // The registry is stored as passed. No null check is made here.
        Flags = flags;
    }




    /// <summary>
    /// Overridden only to defer to the base. All configuration arrives through the constructor's
    /// options.
    /// </summary>
    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        // Leaving this base call in keeps whatever the base class does with the options builder.
        base.OnConfiguring(optionsBuilder);
    }




    /// <summary>
    /// PostgreSQL takes only UTC times into timestamp with time zone, so a Local or Unspecified
    /// DateTime (a date without a zone) is converted to UTC on the way in.
    /// </summary>
    protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
        => configurationBuilder.Properties<DateTime>().HaveConversion<UtcConverter>();

    /// <summary>
    /// Writes call ToUniversalTime. It leaves a Utc value unchanged and treats both Local and
    /// Unspecified values as machine-local time. For example, an Unspecified 10:00 on a machine at
    /// UTC+2 is stored as 08:00. Reads pass the stored value back untouched, so the Kind on a
    /// loaded value is whatever the provider returns.
    /// </summary>
    internal class UtcConverter() : ValueConverter<DateTime, DateTime>(x => x.ToUniversalTime(), x => x);

    /// <summary>
    /// Builds the model from per-entity IEntityTypeConfiguration classes, grouped by the main table
    /// each group belongs to. All of them share one model builder. If two configurations set the
    /// same property of the same entity, the later call wins, so moving lines between groups can
    /// change the model.
    /// </summary>
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // TABLE: am_t_department_d
        modelBuilder.ApplyConfiguration(new db.configurations.DepartmentConfiguration());
        // The department's link to access levels is configured next to the department itself.
        modelBuilder.ApplyConfiguration(new db.configurations.DepartmentLevelConfiguration());
        // The department's property schema and its property values are configured as a pair,
        // schema first.
        modelBuilder.ApplyConfiguration(new db.configurations.properties.DepartmentPropertySchemaConfiguration());
        modelBuilder.ApplyConfiguration(new db.configurations.properties.DepartmentPropertyConfiguration());

        // TABLE: am_t_person_d
        modelBuilder.ApplyConfiguration(new db.configurations.PersonConfiguration());
        // The person's link to access levels, followed by the person's schema and property pair.
        modelBuilder.ApplyConfiguration(new db.configurations.PersonLevelConfiguration());
        modelBuilder.ApplyConfiguration(new db.configurations.properties.PersonPropertySchemaConfiguration());
        modelBuilder.ApplyConfiguration(new db.configurations.properties.PersonPropertyConfiguration());

        // TABLE: am_t_biometric_d
        modelBuilder.ApplyConfiguration(new db.configurations.BiometricConfiguration());
        // Biometrics carry their own access-level link, configured straight after the biometric
        // entity.
        modelBuilder.ApplyConfiguration(new db.configurations.BiometricLevelConfiguration());

        // TABLE: am_t_identifier_d
        modelBuilder.ApplyConfiguration(new db.configurations.IdentifierConfiguration());
        // Identifiers are the one group where the schema and property pair comes before the level
        // link.
        modelBuilder.ApplyConfiguration(new db.configurations.properties.IdentifierPropertySchemaConfiguration());
        modelBuilder.ApplyConfiguration(new db.configurations.properties.IdentifierPropertyConfiguration());
        modelBuilder.ApplyConfiguration(new db.configurations.IdentifierLevelConfiguration());

        // TABLE: am_s_access_levels_d
        modelBuilder.ApplyConfiguration(new db.configurations.AccessLevelConfiguration());
        // Access levels get their own schema and property pair, like departments and people.
        modelBuilder.ApplyConfiguration(new db.configurations.properties.LevelPropertySchemaConfiguration());
        modelBuilder.ApplyConfiguration(new db.configurations.properties.LevelPropertyConfiguration());

        // TABLE: am_s_time_profiles_d
        modelBuilder.ApplyConfiguration(new db.configurations.TimezoneConfiguration());
        // The interval and shift-work interval entities are configured under the time profile
        // heading.
        modelBuilder.ApplyConfiguration(new db.configurations.TimezoneIntervalConfiguration());
        modelBuilder.ApplyConfiguration(new db.configurations.TimezoneShiftworkIntervalConfiguration());
        // Each of the three time entities has a schema and property pair. They are applied after
        // all three entities, in the order profile, interval, shift-work.
        modelBuilder.ApplyConfiguration(new db.configurations.properties.TimezonePropertySchemaConfiguration());
        modelBuilder.ApplyConfiguration(new db.configurations.properties.TimezonePropertyConfiguration());
        modelBuilder.ApplyConfiguration(new db.configurations.properties.TimezoneIntervalPropertySchemaConfiguration());
        modelBuilder.ApplyConfiguration(new db.configurations.properties.TimezoneIntervalPropertyConfiguration());
        modelBuilder.ApplyConfiguration(new db.configurations.properties.TimezoneShiftworkIntervalPropertySchemaConfiguration());
        modelBuilder.ApplyConfiguration(new db.configurations.properties.TimezoneShiftworkIntervalPropertyConfiguration());

        // TABLE: am_s_access_points_d
        modelBuilder.ApplyConfiguration(new db.configurations.AccessPointsCfg());
        // Access points follow the same schema and property pattern as the other entities above.
        modelBuilder.ApplyConfiguration(new db.configurations.properties.AccessPointPropertySchemaConfiguration());
        modelBuilder.ApplyConfiguration(new db.configurations.properties.AccessPointPropertyConfiguration());

        // TABLE: am_t_photo_w
        // TABLE: am_t_thumbnail_x
        modelBuilder.ApplyConfiguration(new db.configurations.ThumbnailConfiguration());
        // Photos are configured after thumbnails, under a heading that names both tables.
        modelBuilder.ApplyConfiguration(new db.configurations.PhotoConfiguration());

        // TABLE: am_t_vehicle_d
        modelBuilder.ApplyConfiguration(new db.configurations.VehicleConfiguration());

        // TABLE: am_t_pin_codes_d
        modelBuilder.ApplyConfiguration(new db.configurations.PinCodeConfiguration());

        // TABLE: am_s_regions_d
        modelBuilder.ApplyConfiguration(new db.configurations.RegionConfiguration());

        // TABLE: am_h_passage_logs_h
        modelBuilder.ApplyConfiguration(new db.configurations.PassageLogConfiguration());

        // TABLE: am_l_regions_persons_q
        modelBuilder.ApplyConfiguration(new db.configurations.RegionPersonConfiguration());

        // TABLE: am_s_categories_d
        modelBuilder.ApplyConfiguration(new db.configurations.properties.PropertyCategoryConfiguration());
        // PropertyScheme has its own configuration here, next to property categories. Its DbSet
        // has no table comment.
        modelBuilder.ApplyConfiguration(new db.configurations.properties.PropertySchemeConfiguration());

        // Continue
        base.OnModelCreating(modelBuilder);
    }
}
