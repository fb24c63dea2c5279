/*
 * Sets up the data layer's dependency-injection graph in one pass. AddDataServices first registers
 * two Npgsql context factories and then each domain's repositories. It then rewrites the
 * IRepository registrations so that resolving one returns the repository wrapped in five generic
 * decorators, and last it adds the Quartz jobs and triggers. Most repository classes are
 * registered once as a scoped concrete type. Their interface and generic entries are factories
 * that resolve that concrete instance, so within a scope every view shares one underlying object.
 * The rewrite only sees registrations added before it, so the keyed property-value repositories
 * added afterwards are wrapped by hand through the same Decorate helper.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using ixraren.data.am.module.repositories.implements;
using ixraren.data.am.module.repositories.interfaces;
using Quartz;
using ixraren.data.am.module.workers;
using ixraren.data.am.module.db;
using ixraren.data.am.module.reports;
using ixraren.data.am.module.repositories;
using ixraren.data.am.module.repositories.decorators;
using ixraren.data.am.module.repositories.flags;
using ixraren.data.am.module.services;
using ixraren.lib.draw.module;

namespace ixraren.data.am.module;

/// <summary>
/// Registration order matters throughout: when a service type is registered several times, a single
/// resolve returns the last registration and an IEnumerable resolve returns all of them in order.
/// </summary>
public static class DataServices
{
    /// <summary>
    /// Registers the AM data layer: both contexts and their factories, every repository, the unit
    /// of work, tracking, reports, the faker, AutoMapper profiles and the Quartz jobs. The
    /// connection string is read from "ConnectionStrings:Postgres" when a context is built.
    /// </summary>
    public static IServiceCollection AddDataServices(this IServiceCollection services, IConfiguration configuration)
    {
        // Both contexts are built from the same Postgres connection string, so they reach one
        // database. Consumers create and dispose their own context instances through
        // IDbContextFactory.
        AddDbContextFactory<AmContext>(services, configuration);
        AddDbContextFactory<DynamicContext>(services, configuration);

        services.AddEntityFlags();
        // AutoMapper scans the assembly that contains DataServices, so mapping profiles must live
        // in this assembly to be found.
        services.AddAutoMapper(typeof(DataServices));
        // ThumbnailWorker converts photos with the image converter.
        services.ConfigureServices(configuration);

        // The domain methods run before the decoration loop below, which is why their IRepository
        // entries are wrapped. Their call order also decides which registration wins a single
        // resolve of the generic types that several domains share.
        services.AddDepartmentServices();
        services.AddPersonServices();
        services.AddBiometricServices();
        services.AddIdentifierServices();
        services.AddLevelServices();
        services.AddAccessPointServices();
        services.AddTimezoneServices();
        services.AddTimezoneIntervalServices();
        services.AddTimezoneShiftworkIntervalServices();

        // AddRepository gives each of these its concrete, interface and IRepository entries, and
        // the IRepository entry is a factory, which the decoration loop relies on.
        services.AddRepository<PhotosRepository, IPhotoRepository, models.PhotoOutput, models.PhotoFilterOptions>();
        services.AddRepository<PinCodesRepository, IPinCodeRepository, models.PinCodeOutput, models.PinCodeFilterOptions>();
        services.AddRepository<PropertyCategoriesRepository, IPropertyCategoryRepository, models.PropertyCategoryOutput, models.PropertyCategoryFilterOptions>();
        services.AddRepository<ThumbnailRepository, IThumbnailRepository, models.ThumbnailOutput, models.ThumbnailFilterOptions>();
        services.AddRepository<VehiclesRepository, IVehicleRepository, models.VehicleOutput, models.VehicleFilterOptions>();
        services.AddRepository<RegionsRepository, IRegionRepository, models.RegionOutput, models.RegionFilterOptions>();
        services.AddRepository<PassageLogsRepository, IPassageLogRepository, models.PassageLogOutput, models.PassageLogFilterOptions>();
        services.AddRepository<RegionPersonRepository, IRegionPersonRepository, models.RegionPersonLinkOutput, models.RegionPersonLinkFilterOptions>();

        // There is no own interface here, so only the concrete type and its IRepository alias are
        // registered. The alias is a factory so the loop below can read its ImplementationFactory.
        services.AddScoped<PropertySchemesRepository>();
        services.AddScoped<IRepository<models.PropertySchemeOutput, models.PropertySchemeFilterOptions>>(sp =>
            sp.GetRequiredService<PropertySchemesRepository>());

        // DepartmentLevelRepository and PersonLevelRepository share the filter type
        // BindingFilterOutput but differ in output type, so their IRepository entries are distinct
        // service types and do not override each other.
        services.AddScoped<DepartmentLevelRepository>();
        services.AddScoped<IRepository<models.DepartmentLevelOutput, models.BindingFilterOutput>>(sp =>
            sp.GetRequiredService<DepartmentLevelRepository>());
        services.AddScoped<PersonLevelRepository>();
        services.AddScoped<IRepository<models.PersonLevelOutput, models.BindingFilterOutput>>(sp =>
            sp.GetRequiredService<PersonLevelRepository>());

        // Identifier level links and property values are written through their link repositories.
        services.AddScoped<IRepository<models.IdentifierLevelOutput, models.BindingFilterOutput>>(sp =>
            new LinkRepository<models.IdentifierLevelOutput, models.BindingFilterOutput>(sp.GetRequiredService<IdentifierLevelRepository>()));

        // Every IRepository registered so far only stages its changes; each is wrapped in the
        // repository decorators, the innermost of which saves its writes.
        foreach (var descriptor in services.Where(x => !x.IsKeyedService && x.ServiceType.IsGenericType
                     && x.ServiceType.GetGenericTypeDefinition() == typeof(IRepository<,>)).ToArray())
        {
            // The loop runs over a ToArray snapshot because assigning through the collection's
            // indexer while it is still being enumerated would invalidate the enumerator. Keyed
            // descriptors are filtered out because reading ImplementationFactory on one throws.
            // The original factory is captured before replacement, so the new factory calls it to
            // get the undecorated repository instead of calling itself. Every matched entry must
            // be a factory registration: one added by implementation type has no
            // ImplementationFactory and would throw when resolved.
            var factory = descriptor.ImplementationFactory!;
            // Replacing at the same index keeps registration order, so which duplicate wins a
            // single resolve is unchanged. The new entry is always scoped, whatever the original
            // lifetime. Example: IRepository<PhotoOutput, PhotoFilterOptions> gives type arguments
            // [PhotoOutput, PhotoFilterOptions]. Decorate then folds its list over the scoped
            // PhotosRepository, producing
            // Logging(ExceptionHandling(Validation(TransactionStream(SaveChanges(repo))))), with
            // each decorator's other constructor parameters taken from the scope.
            services[services.IndexOf(descriptor)] = ServiceDescriptor.Scoped(descriptor.ServiceType,
                sp => Decorate(sp, descriptor.ServiceType.GenericTypeArguments, factory(sp)));
        }

        // Property values by key: upserted through the link repository, read through the readable
        // one, and decorated like the repositories above.
        services.AddKeyedScoped("DepartmentPropertyRepository", (sp, _) => PropertyValues<DepartmentPropertyLinkRepository, DepartmentPropertyRepository>(sp));
        // Both keyed entries have the service type IRepository<EntryPropertyOutput,
        // PropertyBindingFilterOutput>, inferred from PropertyValues' return type, and are
        // resolved by their string key. Being keyed and added after the loop, they are decorated
        // once, inside PropertyValues. Only department and person values get a keyed repository
        // here.
        services.AddKeyedScoped("PersonPropertyRepository", (sp, _) => PropertyValues<PersonPropertyLinkRepository, PersonPropertyRepository>(sp));

        // UnitOfWork and RepositoriesCollection are scoped like the repositories. The tracking
        // repository registered below is a singleton, so it cannot take any of these scoped
        // services as constructor dependencies.
        services.AddScoped<IUnitOfWork, UnitOfWork>();
        services.AddScoped<IRepositoriesCollection, RepositoriesCollection>();
        // Tracking keeps the subscription cursors, so one instance serves the whole process.
        services.AddSingleton<ITrackingRepository, TrackingRepository>();
        services.AddScoped<IAmReportRepository, AmReportRepository>();
        services.AddScoped<IAmFaker, AmFaker>();

        // The Jobs section of the configuration argument is read while services are being
        // registered, so entries must be present at startup to produce triggers.
        AddQuartz(services, configuration);

        return services;
    }

    /// <summary>
    /// Resolves the concrete link and readable repositories, so they are the same scoped objects
    /// their interface aliases return. It joins them in one LinkRepository and decorates it with
    /// the type arguments fixed to EntryPropertyOutput and PropertyBindingFilterOutput. Example:
    /// PropertyValues&lt;PersonPropertyLinkRepository, PersonPropertyRepository&gt;. The cast holds
    /// only while the outermost decorator implements that IRepository. Otherwise resolving the key
    /// throws InvalidCastException.
    /// </summary>
    private static IRepository<models.EntryPropertyOutput, models.PropertyBindingFilterOutput> PropertyValues<TLink, TReadable>(IServiceProvider sp)
        where TLink : ILinkRepository<models.EntryPropertyOutput>
        where TReadable : IReadableRepository<models.EntryPropertyOutput, models.PropertyBindingFilterOutput>
        => (IRepository<models.EntryPropertyOutput, models.PropertyBindingFilterOutput>)Decorate(sp,
            [typeof(models.EntryPropertyOutput), typeof(models.PropertyBindingFilterOutput)],
            new LinkRepository<models.EntryPropertyOutput, models.PropertyBindingFilterOutput>(
                sp.GetRequiredService<TLink>(), sp.GetRequiredService<TReadable>()));

    /// <summary>
    /// Wraps a repository, innermost first: its writes saved, its streams read in one transaction,
    /// empty requests answered without it, its errors answered as a result, its calls logged.
    /// </summary>
    private static object Decorate(IServiceProvider sp, Type[] types, object repository) =>
        new[] { typeof(SaveChangesRepositoryDecorator<,>), typeof(TransactionStreamRepositoryDecorator<,>),
                typeof(ValidationRepositoryDecorator<,>), typeof(ExceptionHandlingRepositoryDecorator<,>),
                typeof(LoggingRepositoryDecorator<,>) }
            .Aggregate(repository, (inner, decorator) => ActivatorUtilities.CreateInstance(sp, decorator.MakeGenericType(types), inner));

    /// <summary>
    /// Same pattern as the domain methods below: one scoped instance behind its own interface and
    /// IRepository.
    /// </summary>
    internal static IServiceCollection AddRepository<TRepository, TInterface, T, TFilter>(this IServiceCollection services)
        where TRepository : class, TInterface, IRepository<T, TFilter>
        where TInterface : class
    {
        // This is the only registration that constructs the repository. The two aliases below
        // resolve it, so the interface and IRepository views share one instance and its state
        // within a scope.
        services.AddScoped<TRepository>();
        services.AddScoped<TInterface>(sp => sp.GetRequiredService<TRepository>());
        // Because this is a factory entry, the decoration loop can wrap it. A call to
        // AddRepository made after that loop leaves this entry unwrapped.
        services.AddScoped<IRepository<T, TFilter>>(sp => sp.GetRequiredService<TRepository>());
        return services;
    }

    /// <summary>
    /// Each of the eight department repositories gets three entries: its concrete type, its own
    /// interface, and one generic view (IRepository, ILinkRepository or IReadableRepository). The
    /// last two resolve the concrete instance.
    /// </summary>
    internal static IServiceCollection AddDepartmentServices(this IServiceCollection services)
    {
        services.AddScoped<DepartmentsRepository>();

        services.AddScoped<IDepartmentRepository, DepartmentsRepository>(sp =>
            sp.GetRequiredService<DepartmentsRepository>()
        );

        // Only this entry and the property schema IRepository below match the decoration loop. The
        // ILinkRepository and IReadableRepository entries are not IRepository<,> and stay
        // unwrapped.
        services.AddScoped<repositories.interfaces.IRepository<models.DepartmentOutput, models.DepartmentFilterOptions>, DepartmentsRepository>(sp =>
            sp.GetRequiredService<DepartmentsRepository>()
        );

        services.AddScoped<DepartmentLevelLinkRepository>();

        services.AddScoped<IDepartmentLevelLinkRepository, DepartmentLevelLinkRepository>(sp =>
            sp.GetRequiredService<DepartmentLevelLinkRepository>()
        );

        services.AddScoped<repositories.interfaces.ILinkRepository<models.DepartmentLevelOutput>, DepartmentLevelLinkRepository>(sp =>
            sp.GetRequiredService<DepartmentLevelLinkRepository>()
        );

        services.AddScoped<DepartmentDepartmentLinkRepository>();

        services.AddScoped<IDepartmentDepartmentLinkRepository, DepartmentDepartmentLinkRepository>(sp =>
            sp.GetRequiredService<DepartmentDepartmentLinkRepository>()
        );

        services.AddScoped<repositories.interfaces.ILinkRepository<repositories.implements.DepartmentDepartmentsOutput>, DepartmentDepartmentLinkRepository>(sp =>
            sp.GetRequiredService<DepartmentDepartmentLinkRepository>()
        );

        services.AddScoped<DepartmentPersonLinkRepository>();

        services.AddScoped<IDepartmentPersonLinkRepository, DepartmentPersonLinkRepository>(sp =>
            sp.GetRequiredService<DepartmentPersonLinkRepository>()
        );

        services.AddScoped<repositories.interfaces.ILinkRepository<repositories.implements.DepartmentPeopleOutput>, DepartmentPersonLinkRepository>(sp =>
            sp.GetRequiredService<DepartmentPersonLinkRepository>()
        );

        services.AddScoped<DepartmentPropertySchemasRepository>();

        services.AddScoped<IDepartmentPropertySchemaRepository, DepartmentPropertySchemasRepository>(sp =>
            sp.GetRequiredService<DepartmentPropertySchemasRepository>()
        );

        // Seven later domain methods register this same service type again, eight registrations in
        // all. A single resolve returns the last one added, the shiftwork interval schemas, while
        // an IEnumerable resolve returns all eight, each decorated separately.
        services.AddScoped<repositories.interfaces.IRepository<models.PropertySchemaOutput, models.PropertySchemaFilterOptions>, DepartmentPropertySchemasRepository>(sp =>
            sp.GetRequiredService<DepartmentPropertySchemasRepository>()
        );

        services.AddScoped<DepartmentPropertyRepository>();

        services.AddScoped<IDepartmentPropertyRepository, DepartmentPropertyRepository>(sp =>
            sp.GetRequiredService<DepartmentPropertyRepository>()
        );

        // This readable type is registered by eight domain methods too, so a single resolve
        // returns the shiftwork interval one. PropertyValues avoids that by resolving the concrete
        // TReadable.
        services.AddScoped<repositories.interfaces.IReadableRepository<models.EntryPropertyOutput, models.PropertyBindingFilterOutput>, DepartmentPropertyRepository>(sp =>
            sp.GetRequiredService<DepartmentPropertyRepository>()
        );

        services.AddScoped<DepartmentPropertyLinkRepository>();

        services.AddScoped<IDepartmentPropertyLinkRepository, DepartmentPropertyLinkRepository>(sp =>
            sp.GetRequiredService<DepartmentPropertyLinkRepository>()
        );

        // AddPersonServices registers ILinkRepository<EntryPropertyOutput> again later, so a
        // single resolve of the interface yields the person link repository. The department keyed
        // entry avoids that by asking for the concrete type.
        services.AddScoped<repositories.interfaces.ILinkRepository<models.EntryPropertyOutput>, DepartmentPropertyLinkRepository>(sp =>
            sp.GetRequiredService<DepartmentPropertyLinkRepository>()
        );

        services.AddScoped<DepartmentPropertySchemaLinkRepository>();

        services.AddScoped<IDepartmentPropertySchemaLinkRepository, DepartmentPropertySchemaLinkRepository>(sp =>
            sp.GetRequiredService<DepartmentPropertySchemaLinkRepository>()
        );

        services.AddScoped<repositories.interfaces.ILinkRepository<models.EntryPropertySchemaOutput>, DepartmentPropertySchemaLinkRepository>(sp =>
            sp.GetRequiredService<DepartmentPropertySchemaLinkRepository>()
        );

        return services;
    }

    /// <summary>
    /// Seven person repositories, in the same three-entry layout as departments.
    /// </summary>
    internal static IServiceCollection AddPersonServices(this IServiceCollection services)
    {
        services.AddScoped<PeopleRepository>();

        services.AddScoped<IPersonRepository, PeopleRepository>(sp =>
            sp.GetRequiredService<PeopleRepository>()
        );

        services.AddScoped<repositories.interfaces.IRepository<models.PersonOutput, models.PersonFilterOptions>, PeopleRepository>(sp =>
            sp.GetRequiredService<PeopleRepository>()
        );

        services.AddScoped<PersonPropertySchemasRepository>();

        services.AddScoped<IPersonPropertySchemaRepository, PersonPropertySchemasRepository>(sp =>
            sp.GetRequiredService<PersonPropertySchemasRepository>()
        );

        services.AddScoped<repositories.interfaces.IRepository<models.PropertySchemaOutput, models.PropertySchemaFilterOptions>, PersonPropertySchemasRepository>(sp =>
            sp.GetRequiredService<PersonPropertySchemasRepository>()
        );

        services.AddScoped<PersonPropertyRepository>();

        services.AddScoped<IPersonPropertyRepository, PersonPropertyRepository>(sp =>
            sp.GetRequiredService<PersonPropertyRepository>()
        );

        services.AddScoped<repositories.interfaces.IReadableRepository<models.EntryPropertyOutput, models.PropertyBindingFilterOutput>, PersonPropertyRepository>(sp =>
            sp.GetRequiredService<PersonPropertyRepository>()
        );

        services.AddScoped<PersonLevelLinkRepository>();

        services.AddScoped<IPersonLevelLinkRepository, PersonLevelLinkRepository>(sp =>
            sp.GetRequiredService<PersonLevelLinkRepository>()
        );

        services.AddScoped<repositories.interfaces.ILinkRepository<models.PersonLevelOutput>, PersonLevelLinkRepository>(sp =>
            sp.GetRequiredService<PersonLevelLinkRepository>()
        );

        services.AddScoped<PersonIdentifierLinkRepository>();

        services.AddScoped<IPersonIdentifierLinkRepository, PersonIdentifierLinkRepository>(sp =>
            sp.GetRequiredService<PersonIdentifierLinkRepository>()
        );

        services.AddScoped<repositories.interfaces.ILinkRepository<models.PersonIdentifierOutput>, PersonIdentifierLinkRepository>(sp =>
            sp.GetRequiredService<PersonIdentifierLinkRepository>()
        );

        services.AddScoped<PersonPropertyLinkRepository>();

        services.AddScoped<IPersonPropertyLinkRepository, PersonPropertyLinkRepository>(sp =>
            sp.GetRequiredService<PersonPropertyLinkRepository>()
        );

        services.AddScoped<repositories.interfaces.ILinkRepository<models.EntryPropertyOutput>, PersonPropertyLinkRepository>(sp =>
            sp.GetRequiredService<PersonPropertyLinkRepository>()
        );

        services.AddScoped<PersonPropertySchemaLinkRepository>();

        services.AddScoped<IPersonPropertySchemaLinkRepository, PersonPropertySchemaLinkRepository>(sp =>
            sp.GetRequiredService<PersonPropertySchemaLinkRepository>()
        );

        services.AddScoped<repositories.interfaces.ILinkRepository<models.EntryPropertySchemaOutput>, PersonPropertySchemaLinkRepository>(sp =>
            sp.GetRequiredService<PersonPropertySchemaLinkRepository>()
        );

        return services;
    }

    /// <summary>
    /// BiometricLevelRepository is exposed only through IBiometricLevelLinkRepository and
    /// ILinkRepository, never as IRepository&lt;,&gt;, so the decoration loop leaves it unwrapped.
    /// </summary>
    internal static IServiceCollection AddBiometricServices(this IServiceCollection services)
    {
        services.AddScoped<BiometricsRepository>();

        services.AddScoped<IBiometricRepository, BiometricsRepository>(sp =>
            sp.GetRequiredService<BiometricsRepository>()
        );

        services.AddScoped<repositories.interfaces.IRepository<models.BiometricOutput, models.BiometricFilterOptions>, BiometricsRepository>(sp =>
            sp.GetRequiredService<BiometricsRepository>()
        );

        services.AddScoped<BiometricLevelRepository>();

        services.AddScoped<IBiometricLevelLinkRepository, BiometricLevelRepository>(sp =>
            sp.GetRequiredService<BiometricLevelRepository>()
        );

        services.AddScoped<repositories.interfaces.ILinkRepository<models.BiometricLevelOutput>, BiometricLevelRepository>(sp =>
            sp.GetRequiredService<BiometricLevelRepository>()
        );

        return services;
    }

    /// <summary>
    /// Five identifier repositories. With no property-value link repository among them, no keyed
    /// value repository is built for identifiers.
    /// </summary>
    internal static IServiceCollection AddIdentifierServices(this IServiceCollection services)
    {
        services.AddScoped<IdentifiersRepository>();

        services.AddScoped<IIdentifierRepository, IdentifiersRepository>(sp =>
            sp.GetRequiredService<IdentifiersRepository>()
        );

        services.AddScoped<repositories.interfaces.IRepository<models.IdentifierOutput, models.IdentifierFilterOptions>, IdentifiersRepository>(sp =>
            sp.GetRequiredService<IdentifiersRepository>()
        );

        // The LinkRepository factory in AddDataServices resolves this concrete type, so that
        // wrapper and both link entries here share one scoped instance.
        services.AddScoped<IdentifierLevelRepository>();

        services.AddScoped<IIdentifierLevelLinkRepository, IdentifierLevelRepository>(sp =>
            sp.GetRequiredService<IdentifierLevelRepository>()
        );

        services.AddScoped<repositories.interfaces.ILinkRepository<models.IdentifierLevelOutput>, IdentifierLevelRepository>(sp =>
            sp.GetRequiredService<IdentifierLevelRepository>()
        );

        services.AddScoped<IdentifierPropertySchemasRepository>();

        services.AddScoped<IIdentifierPropertySchemaRepository, IdentifierPropertySchemasRepository>(sp =>
            sp.GetRequiredService<IdentifierPropertySchemasRepository>()
        );

        services.AddScoped<repositories.interfaces.IRepository<models.PropertySchemaOutput, models.PropertySchemaFilterOptions>, IdentifierPropertySchemasRepository>(sp =>
            sp.GetRequiredService<IdentifierPropertySchemasRepository>()
        );

        services.AddScoped<IdentifierPropertyRepository>();

        services.AddScoped<IIdentifierPropertyRepository, IdentifierPropertyRepository>(sp =>
            sp.GetRequiredService<IdentifierPropertyRepository>()
        );

        services.AddScoped<repositories.interfaces.IReadableRepository<models.EntryPropertyOutput, models.PropertyBindingFilterOutput>, IdentifierPropertyRepository>(sp =>
            sp.GetRequiredService<IdentifierPropertyRepository>()
        );

        services.AddScoped<IdentifierPropertySchemaLinkRepository>();

        services.AddScoped<IIdentifierPropertySchemaLinkRepository, IdentifierPropertySchemaLinkRepository>(sp =>
            sp.GetRequiredService<IdentifierPropertySchemaLinkRepository>()
        );

        services.AddScoped<repositories.interfaces.ILinkRepository<models.EntryPropertySchemaOutput>, IdentifierPropertySchemaLinkRepository>(sp =>
            sp.GetRequiredService<IdentifierPropertySchemaLinkRepository>()
        );

        return services;
    }

    /// <summary>
    /// The level, access point, timezone and timezone interval methods share a four-repository
    /// layout: the main repository, property schemas, property values exposed as
    /// IReadableRepository, and schema links.
    /// </summary>
    internal static IServiceCollection AddLevelServices(this IServiceCollection services)
    {
        services.AddScoped<LevelsRepository>();

        services.AddScoped<ILevelRepository, LevelsRepository>(sp =>
            sp.GetRequiredService<LevelsRepository>()
        );

        services.AddScoped<repositories.interfaces.IRepository<models.LevelOutput, models.LevelFilterOptions>, LevelsRepository>(sp =>
            sp.GetRequiredService<LevelsRepository>()
        );

        services.AddScoped<LevelPropertySchemasRepository>();

        services.AddScoped<ILevelPropertySchemaRepository, LevelPropertySchemasRepository>(sp =>
            sp.GetRequiredService<LevelPropertySchemasRepository>()
        );

        services.AddScoped<repositories.interfaces.IRepository<models.PropertySchemaOutput, models.PropertySchemaFilterOptions>, LevelPropertySchemasRepository>(sp =>
            sp.GetRequiredService<LevelPropertySchemasRepository>()
        );

        services.AddScoped<LevelPropertyRepository>();

        services.AddScoped<ILevelPropertyRepository, LevelPropertyRepository>(sp =>
            sp.GetRequiredService<LevelPropertyRepository>()
        );

        services.AddScoped<repositories.interfaces.IReadableRepository<models.EntryPropertyOutput, models.PropertyBindingFilterOutput>, LevelPropertyRepository>(sp =>
            sp.GetRequiredService<LevelPropertyRepository>()
        );

        services.AddScoped<LevelPropertySchemaLinkRepository>();

        services.AddScoped<ILevelPropertySchemaLinkRepository, LevelPropertySchemaLinkRepository>(sp =>
            sp.GetRequiredService<LevelPropertySchemaLinkRepository>()
        );

        services.AddScoped<repositories.interfaces.ILinkRepository<models.EntryPropertySchemaOutput>, LevelPropertySchemaLinkRepository>(sp =>
            sp.GetRequiredService<LevelPropertySchemaLinkRepository>()
        );

        return services;
    }

    internal static IServiceCollection AddAccessPointServices(this IServiceCollection services)
    {
        services.AddScoped<AccessPointsRepository>();

        services.AddScoped<IAccessPointRepository, AccessPointsRepository>(sp =>
            sp.GetRequiredService<AccessPointsRepository>()
        );

        services.AddScoped<repositories.interfaces.IRepository<models.AccessPointOutput, models.AccessPointFilterOptions>, AccessPointsRepository>(sp =>
            sp.GetRequiredService<AccessPointsRepository>()
        );

        services.AddScoped<AccessPointPropertySchemasRepository>();

        services.AddScoped<IAccessPointPropertySchemaRepository, AccessPointPropertySchemasRepository>(sp =>
            sp.GetRequiredService<AccessPointPropertySchemasRepository>()
        );

        services.AddScoped<repositories.interfaces.IRepository<models.PropertySchemaOutput, models.PropertySchemaFilterOptions>, AccessPointPropertySchemasRepository>(sp =>
            sp.GetRequiredService<AccessPointPropertySchemasRepository>()
        );

        services.AddScoped<AccessPointPropertyRepository>();

        services.AddScoped<IAccessPointPropertyRepository, AccessPointPropertyRepository>(sp =>
            sp.GetRequiredService<AccessPointPropertyRepository>()
        );

        services.AddScoped<repositories.interfaces.IReadableRepository<models.EntryPropertyOutput, models.PropertyBindingFilterOutput>, AccessPointPropertyRepository>(sp =>
            sp.GetRequiredService<AccessPointPropertyRepository>()
        );

        services.AddScoped<AccessPointPropertySchemaLinkRepository>();

        services.AddScoped<IAccessPointPropertySchemaLinkRepository, AccessPointPropertySchemaLinkRepository>(sp =>
            sp.GetRequiredService<AccessPointPropertySchemaLinkRepository>()
        );

        services.AddScoped<repositories.interfaces.ILinkRepository<models.EntryPropertySchemaOutput>, AccessPointPropertySchemaLinkRepository>(sp =>
            sp.GetRequiredService<AccessPointPropertySchemaLinkRepository>()
        );

        return services;
    }

    internal static IServiceCollection AddTimezoneServices(this IServiceCollection services)
    {
        services.AddScoped<TimezonesRepository>();

        services.AddScoped<ITimezoneRepository, TimezonesRepository>(sp =>
            sp.GetRequiredService<TimezonesRepository>()
        );

        services.AddScoped<repositories.interfaces.IRepository<models.TimezoneOutput, models.TimezoneFilterOptions>, TimezonesRepository>(sp =>
            sp.GetRequiredService<TimezonesRepository>()
        );

        services.AddScoped<TimezonePropertySchemasRepository>();

        services.AddScoped<ITimezonePropertySchemaRepository, TimezonePropertySchemasRepository>(sp =>
            sp.GetRequiredService<TimezonePropertySchemasRepository>()
        );

        services.AddScoped<repositories.interfaces.IRepository<models.PropertySchemaOutput, models.PropertySchemaFilterOptions>, TimezonePropertySchemasRepository>(sp =>
            sp.GetRequiredService<TimezonePropertySchemasRepository>()
        );

        services.AddScoped<TimezonePropertyRepository>();

        services.AddScoped<ITimezonePropertyRepository, TimezonePropertyRepository>(sp =>
            sp.GetRequiredService<TimezonePropertyRepository>()
        );

        services.AddScoped<repositories.interfaces.IReadableRepository<models.EntryPropertyOutput, models.PropertyBindingFilterOutput>, TimezonePropertyRepository>(sp =>
            sp.GetRequiredService<TimezonePropertyRepository>()
        );

        services.AddScoped<TimezonePropertySchemaLinkRepository>();

        services.AddScoped<ITimezonePropertySchemaLinkRepository, TimezonePropertySchemaLinkRepository>(sp =>
            sp.GetRequiredService<TimezonePropertySchemaLinkRepository>()
        );

        services.AddScoped<repositories.interfaces.ILinkRepository<models.EntryPropertySchemaOutput>, TimezonePropertySchemaLinkRepository>(sp =>
            sp.GetRequiredService<TimezonePropertySchemaLinkRepository>()
        );

        return services;
    }

    internal static IServiceCollection AddTimezoneIntervalServices(this IServiceCollection services)
    {
        services.AddScoped<TimezoneIntervalsRepository>();

        services.AddScoped<ITimezoneIntervalRepository, TimezoneIntervalsRepository>(sp =>
            sp.GetRequiredService<TimezoneIntervalsRepository>()
        );

        services.AddScoped<repositories.interfaces.IRepository<models.TimezoneIntervalOutput, models.TimezoneIntervalFilterOptions>, TimezoneIntervalsRepository>(sp =>
            sp.GetRequiredService<TimezoneIntervalsRepository>()
        );

        services.AddScoped<TimezoneIntervalPropertySchemasRepository>();

        services.AddScoped<ITimezoneIntervalPropertySchemaRepository, TimezoneIntervalPropertySchemasRepository>(sp =>
            sp.GetRequiredService<TimezoneIntervalPropertySchemasRepository>()
        );

        services.AddScoped<repositories.interfaces.IRepository<models.PropertySchemaOutput, models.PropertySchemaFilterOptions>, TimezoneIntervalPropertySchemasRepository>(sp =>
            sp.GetRequiredService<TimezoneIntervalPropertySchemasRepository>()
        );

        services.AddScoped<TimezoneIntervalPropertyRepository>();

        services.AddScoped<ITimezoneIntervalPropertyRepository, TimezoneIntervalPropertyRepository>(sp =>
            sp.GetRequiredService<TimezoneIntervalPropertyRepository>()
        );

        services.AddScoped<repositories.interfaces.IReadableRepository<models.EntryPropertyOutput, models.PropertyBindingFilterOutput>, TimezoneIntervalPropertyRepository>(sp =>
            sp.GetRequiredService<TimezoneIntervalPropertyRepository>()
        );

        services.AddScoped<TimezoneIntervalPropertySchemaLinkRepository>();

        services.AddScoped<ITimezoneIntervalPropertySchemaLinkRepository, TimezoneIntervalPropertySchemaLinkRepository>(sp =>
            sp.GetRequiredService<TimezoneIntervalPropertySchemaLinkRepository>()
        );

        services.AddScoped<repositories.interfaces.ILinkRepository<models.EntryPropertySchemaOutput>, TimezoneIntervalPropertySchemaLinkRepository>(sp =>
            sp.GetRequiredService<TimezoneIntervalPropertySchemaLinkRepository>()
        );

        return services;
    }

    /// <summary>
    /// This runs last of the domain methods, so its schema, readable-value and schema-link entries
    /// are the ones a single resolve of those shared generic types returns.
    /// </summary>
    internal static IServiceCollection AddTimezoneShiftworkIntervalServices(this IServiceCollection services)
    {
        services.AddScoped<TimezoneShiftworkIntervalsRepository>();

        services.AddScoped<ITimezoneShiftworkIntervalRepository, TimezoneShiftworkIntervalsRepository>(sp =>
            sp.GetRequiredService<TimezoneShiftworkIntervalsRepository>()
        );

        services.AddScoped<repositories.interfaces.IRepository<models.TimezoneShiftworkIntervalOutput, models.TimezoneShiftworkIntervalFilterOptions>, TimezoneShiftworkIntervalsRepository>(sp =>
            sp.GetRequiredService<TimezoneShiftworkIntervalsRepository>()
        );

        services.AddScoped<TimezoneShiftworkIntervalPropertySchemasRepository>();

        services.AddScoped<ITimezoneShiftworkIntervalPropertySchemaRepository, TimezoneShiftworkIntervalPropertySchemasRepository>(sp =>
            sp.GetRequiredService<TimezoneShiftworkIntervalPropertySchemasRepository>()
        );

        services.AddScoped<repositories.interfaces.IRepository<models.PropertySchemaOutput, models.PropertySchemaFilterOptions>, TimezoneShiftworkIntervalPropertySchemasRepository>(sp =>
            sp.GetRequiredService<TimezoneShiftworkIntervalPropertySchemasRepository>()
        );

        services.AddScoped<TimezoneShiftworkIntervalPropertyRepository>();

        services.AddScoped<ITimezoneShiftworkIntervalPropertyRepository, TimezoneShiftworkIntervalPropertyRepository>(sp =>
            sp.GetRequiredService<TimezoneShiftworkIntervalPropertyRepository>()
        );

        services.AddScoped<repositories.interfaces.IReadableRepository<models.EntryPropertyOutput, models.PropertyBindingFilterOutput>, TimezoneShiftworkIntervalPropertyRepository>(sp =>
            sp.GetRequiredService<TimezoneShiftworkIntervalPropertyRepository>()
        );

        services.AddScoped<TimezoneShiftworkIntervalPropertySchemaLinkRepository>();

        services.AddScoped<ITimezoneShiftworkIntervalPropertySchemaLinkRepository, TimezoneShiftworkIntervalPropertySchemaLinkRepository>(sp =>
            sp.GetRequiredService<TimezoneShiftworkIntervalPropertySchemaLinkRepository>()
        );

        services.AddScoped<repositories.interfaces.ILinkRepository<models.EntryPropertySchemaOutput>, TimezoneShiftworkIntervalPropertySchemaLinkRepository>(sp =>
            sp.GetRequiredService<TimezoneShiftworkIntervalPropertySchemaLinkRepository>()
        );

        return services;
    }

    /// <summary>
    /// Adds four jobs, a run-once startup trigger for Vacuum, and one cron trigger per complete
    /// Jobs entry.
    /// </summary>
    internal static IServiceCollection AddQuartz(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddQuartz(q =>
        {
            // Being durable, ThumbnailWorker stays stored in the scheduler even while no trigger
            // points at it.
            q.AddJob<ThumbnailWorker>(opts => opts.StoreDurably().WithIdentity(ThumbnailWorker.Key));
            // No trigger is added in code for DynamicChangesCleaning or PassagesCleaning, so they
            // run only when a Jobs entry names them.
            q.AddJob<DynamicChangesCleaning>(opts => opts.WithIdentity(DynamicChangesCleaning.Key));
            q.AddJob<PassagesCleaning>(opts => opts.WithIdentity(PassagesCleaning.Key));
            q.AddJob<Vacuum>(opts => opts.WithIdentity(Vacuum.Key));

            // StartNow with no schedule gives a simple trigger that fires once when the scheduler
            // starts. Its identity differs from the Vacuum-trigger a Jobs entry would create, so
            // both can coexist.
            q.AddTrigger(opts => opts
                .ForJob(Vacuum.Key)
                .WithIdentity("Vacuum-startup-trigger")
                .StartNow()
            );

            // Each child of Jobs is one entry. When the section is an array, its children are
            // keyed 0, 1, 2 and so on.
            var cronJobs = configuration.GetSection("Jobs").GetChildren();

            foreach (var cronTask in cronJobs)
            {
                // Every direct child of the entry, name and cron included, becomes job data. A
                // nested section has a null Value and is stored as an empty string. Example:
                // name=PassagesCleaning and cron=0 0 3 * * ? give a two-pair map and a trigger
                // named PassagesCleaning-trigger that fires daily at 03:00:00.
                var jobData = cronTask.GetChildren().Select(x => KeyValuePair.Create(x.Key, x.Value ?? ""));
                // The map is built per entry, so each trigger lambda captures its own map rather
                // than the last entry's.
                var keyValues = new JobDataMap(new Dictionary<string, string>(jobData));

                // A missing name or cron reads as an empty string, which the check below treats as
                // a reason to skip the entry rather than an error.
                string? key = cronTask.GetValue("name", "");
                string? cron = cronTask.GetValue("cron", "");

                // The name must match a registered job key in Quartz's default group, because new
                // JobKey(key) sets no group. A cron expression Quartz cannot parse makes building
                // the trigger throw. Each name should appear once, since the name alone fixes the
                // trigger identity.
                if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(cron))
                    q.AddTrigger(opts => opts
                        .ForJob(new JobKey(key))
                        .UsingJobData(keyValues)
                        .WithIdentity(key + "-trigger")
                        .WithCronSchedule(cron)
                    );
            }

        });

        // With WaitForJobsToComplete set, host shutdown waits for running jobs to finish instead
        // of returning while they still run.
        services.AddQuartzHostedService(q => q.WaitForJobsToComplete = true);

        return services;
    }

    /// <summary>
    /// Registers T as a scoped context. The options lambda runs when a context's options are built
    /// and reads the connection string from the container's IConfiguration, not from the
    /// configuration argument.
    /// </summary>
    internal static IServiceCollection AddDbContext<T>(IServiceCollection services, IConfiguration configuration) where T : DbContext
    {
        services.AddDbContext<T>((sp, options) =>
        {
            // The ! operator has no runtime effect, so a missing ConnectionStrings:Postgres entry
            // still passes null on.
            var conn = sp.GetRequiredService<IConfiguration>().GetConnectionString("Postgres")!;
            options.UseNpgsql(conn);
        });

        return services;
    }

    /// <summary>
    /// In EF Core, IDbContextFactory&lt;TContext&gt; and its options are singletons by default, so
    /// the connection string is read once on first use. Each CreateDbContext call returns a new
    /// context that the caller must dispose.
    /// </summary>
    internal static IServiceCollection AddDbContextFactory<TContext>(IServiceCollection services, IConfiguration configuration) where TContext : DbContext
    {
        services.AddDbContextFactory<TContext>((sp, options) =>
        {
            // The same lookup as in AddDbContext, with the same need for a Postgres entry.
            var conn = sp.GetRequiredService<IConfiguration>().GetConnectionString("Postgres")!;
            options.UseNpgsql(conn);
        });

        return services;
    }
}
