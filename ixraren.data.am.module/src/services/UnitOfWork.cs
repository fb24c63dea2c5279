/*
 * Gives callers one object that reaches every repository of the module, plus one AmContext used
 * for saving and transactions. Each repository property checks its backing field first. On the
 * first read it resolves the interface from the injected service provider and stores the result,
 * so the provider is asked at most once per field while that field stays non-null. The constructor
 * resolves nothing, so a repository whose property is never read is never created. The transaction
 * part of this class uses _context, _trackingRepository and _transaction, which are declared here.
 */
#nullable enable

#region usings

using System;
using ixraren.data.am.module.db;
using ixraren.data.am.module.repositories.interfaces;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.DependencyInjection;

#endregion

namespace ixraren.data.am.module.services;

internal partial class UnitOfWork : IUnitOfWork
{
    /// <summary>
    /// This is the one context the unit saves and opens transactions on. SaveChanges reads detected
    /// changes from it, and BeginTransactionAsync runs on its Database facade, so saving and
    /// transactions act on the same tracked state.
    /// </summary>
    private AmContext _context;

    /// <summary>
    /// This provider is the source for every lazily built repository. GetRequiredService throws
    /// InvalidOperationException when an interface has no registration. A missing registration
    /// therefore shows up only when the matching property is first read, not when this unit is
    /// constructed.
    /// </summary>
    private IServiceProvider _serviceProvider;
    /// <summary>
    /// Receives the change snapshot after each SaveChanges that completes. It is injected through
    /// the constructor rather than resolved lazily, so it is present from construction onward.
    /// </summary>
    private ITrackingRepository _trackingRepository;

    // structure branch
    private  IDepartmentRepository _departmentsRepository;
    /// <summary>
    /// This and the other department fields are caches for the department repositories. Each stays
    /// null until its property is first read, then keeps the resolved instance. Later reads return
    /// that instance without asking the provider again, so one unit hands out one instance per
    /// interface whatever lifetime the registration declares.
    /// </summary>
    private  IDepartmentPropertySchemaRepository _departmentPropertySchemaRepository;
    private  IDepartmentPropertyRepository _departmentPropertyRepository;
    /// <summary>
    /// Read only by DepartmentPropertyLinkRepository. Resolving it has no effect on the separate
    /// property or schema caches beside it.
    /// </summary>
    private  IDepartmentPropertyLinkRepository _departmentPropertyLinkRepository;
    private  IDepartmentPropertySchemaLinkRepository _departmentPropertySchemaLinkRepository;
    private  IDepartmentLevelLinkRepository _departmentLevelLinkRepository;
    /// <summary>
    /// Read by DepartmentDepartmentLinkRepository. It is cached apart from
    /// DepartmentPersonLinkRepository, so either can be resolved without the other.
    /// </summary>
    private  IDepartmentDepartmentLinkRepository _departmentDepartmentLinkRepository;
    private  IDepartmentPersonLinkRepository _departmentPersonLinkRepository;

    // staff branch
    private  IPersonRepository _personRepository;
    /// <summary>
    /// The person fields follow the same rule as the department ones: null until the matching
    /// Person property is first read, then reused for every later read on this unit.
    /// </summary>
    private  IPersonPropertySchemaRepository _personPropertySchemaRepository;
    private  IPersonPropertyRepository _personPropertyRepository;
    private  IPersonPropertyLinkRepository _personPropertyLinkRepository;
    private  IPersonPropertySchemaLinkRepository _personPropertySchemaLinkRepository;
    /// <summary>
    /// Read by PersonLevelLinkRepository. Like every cache here it is written only inside its own
    /// property, the first time that property finds it null.
    /// </summary>
    private IPersonLevelLinkRepository _personLevelLinkRepository;
    /// <summary>
    /// Read by PersonIdentifierLinkRepository. Resolving it does not also resolve
    /// IdentifiersRepository; each side has its own field.
    /// </summary>
    private IPersonIdentifierLinkRepository _personIdentifierLinkRepository;

    // person identifier
    public IBiometricRepository _biometricRepository;
    /// <summary>
    /// Unlike most caches this field is public, as is _biometricRepository. Code outside the class
    /// can assign it, and because BiometricLevelLinkRepository resolves only when the field is
    /// null, an assigned non-null value is returned instead of a provider-built one.
    /// </summary>
    public IBiometricLevelLinkRepository _biometricLevelLinkRepository;
    /// <summary>
    /// Cache behind IdentifiersRepository. The field name is plural while the interface is
    /// singular, so search by the property name when tracing its uses.
    /// </summary>
    private  IIdentifierRepository _identifiersRepository;
    private  IIdentifierPropertySchemaRepository _identifierPropertySchemaRepository;
    private  IIdentifierPropertyRepository _identifierPropertyRepository;
    /// <summary>
    /// Read by IdentifierLevelLinkRepository. It is cached separately from the person and biometric
    /// level link fields, so each is resolved from the provider on its own first read.
    /// </summary>
    private  IIdentifierLevelLinkRepository _identifierLevelLinkRepository;
    private  IIdentifierPropertySchemaLinkRepository _identifierPropertySchemaLinkRepository;
    /// <summary>
    /// Photos, pin codes, property categories, thumbnails, vehicles and passage logs each get their
    /// own cache. Reading one of these properties never resolves another.
    /// </summary>
    private  IPhotoRepository _photosRepository;
    private  IPinCodeRepository _pinCodesRepository;
    /// <summary>
    /// Read by PropertyCategoriesRepository. Its interface name carries no department, person or
    /// level prefix.
    /// </summary>
    private  IPropertyCategoryRepository _propertyCategoriesRepository;
    private  IThumbnailRepository _thumbnailRepository;
    private  IVehicleRepository _vehicleRepository;
    /// <summary>
    /// Read by PassageLogRepository, whose name drops the plural used by this field. Like the
    /// others it is resolved on first read and then reused.
    /// </summary>
    private  IPassageLogRepository _passageLogsRepository;

    // regions & timezones branch
    private  IRegionRepository _regionsRepository;
    /// <summary>
    /// Read by RegionPersonRepository. It is cached separately from the region cache above it, so
    /// reading RegionsRepository alone leaves this field null.
    /// </summary>
    private IRegionPersonRepository _regionPersonRepository;
    /// <summary>
    /// This starts the timezone group. Base timezones, intervals and shiftwork intervals each have
    /// their own repository, property, property schema and schema link caches, fourteen fields in
    /// all counting this one.
    /// </summary>
    private  ITimezoneRepository _timezonesRepository;
    private  ITimezonePropertySchemaRepository _timezonePropertySchemaRepository;
    private  ITimezonePropertyRepository _timezonePropertyRepository;
    private  ITimezonePropertySchemaLinkRepository _timezonePropertySchemaLinkRepository;
    /// <summary>
    /// Read by TimezoneIntervalsRepository. The property name is plural while the interface is
    /// singular.
    /// </summary>
    private  ITimezoneIntervalRepository _timezoneIntervalsRepository;
    private  ITimezoneIntervalPropertySchemaRepository _timezoneIntervalPropertySchemaRepository;
    private  ITimezoneIntervalPropertyRepository _timezoneIntervalPropertyRepository;
    private  ITimezoneIntervalPropertySchemaLinkRepository _timezoneIntervalPropertySchemaLinkRepository;
    /// <summary>
    /// Read by TimezoneShiftworkIntervalsRepository. Shiftwork intervals keep a cache set parallel
    /// to the ordinary interval one, so resolving either never touches the other.
    /// </summary>
    private  ITimezoneShiftworkIntervalRepository _timezoneShiftworkIntervalsRepository;
    private  ITimezoneShiftworkIntervalPropertySchemaRepository _timezoneShiftworkIntervalPropertySchemaRepository;
    private  ITimezoneShiftworkIntervalPropertyRepository _timezoneShiftworkIntervalPropertyRepository;
    /// <summary>
    /// Last field of the timezone group, read by
    /// TimezoneShiftworkIntervalPropertySchemaLinkRepository.
    /// </summary>
    private  ITimezoneShiftworkIntervalPropertySchemaLinkRepository _timezoneShiftworkIntervalPropertySchemaLinkRepository;

    // levels
    private  ILevelRepository _levelRepository;
    /// <summary>
    /// Level caches beside _levelRepository follow the same lazy rule. They are read by
    /// LevelPropertySchemaRepository, LevelPropertyRepository and
    /// LevelPropertySchemaLinkRepository.
    /// </summary>
    private  ILevelPropertySchemaRepository _levelPropertySchemaRepository;
    private  ILevelPropertyRepository _levelPropertyRepository;
    private  ILevelPropertySchemaLinkRepository _levelPropertySchemaLinkRepository;

    // accesspoints
    private  IAccessPointRepository _accessPointsRepository;
    /// <summary>
    /// Access point caches beside _accessPointsRepository mirror the level group: a property
    /// schema, a property and a schema link repository, each resolved on first read.
    /// </summary>
    private  IAccessPointPropertySchemaRepository _accessPointPropertySchemaRepository;
    private  IAccessPointPropertyRepository _accessPointPropertyRepository;
    /// <summary>
    /// Read by AccessPointPropertySchemaLinkRepository, the last repository property in this class.
    /// </summary>
    private  IAccessPointPropertySchemaLinkRepository _accessPointPropertySchemaLinkRepository;

    // transactions
    private IDbContextTransaction? _transaction;

    // constructor
    public UnitOfWork(AmContext context, IServiceProvider serviceProvider, ITrackingRepository trackingRepository)
    {
        // store ref
        _context = context;
        // The provider is stored rather than used here, so repositories are resolved on demand
        // after construction instead of all at once.
        _serviceProvider = serviceProvider;
        // Stored for the transaction part, whose SaveChanges pushes each snapshot here only after
        // the context save returns.
        _trackingRepository = trackingRepository;
    }

    #region repositories for unit of work
    /// <inheritdoc />
    public IDepartmentRepository DepartmentsRepository => 
        _departmentsRepository ?? (_departmentsRepository = _serviceProvider.GetRequiredService<IDepartmentRepository>());
    
    /// <inheritdoc />
    public IDepartmentPropertyRepository DepartmentPropertyRepository => 
        _departmentPropertyRepository ?? (_departmentPropertyRepository = _serviceProvider.GetRequiredService<IDepartmentPropertyRepository>());

    /// <inheritdoc />
    public IDepartmentDepartmentLinkRepository DepartmentDepartmentLinkRepository => 
        _departmentDepartmentLinkRepository ?? (_departmentDepartmentLinkRepository = _serviceProvider.GetRequiredService<IDepartmentDepartmentLinkRepository>());

    /// <inheritdoc />
    public IDepartmentPersonLinkRepository DepartmentPersonLinkRepository => 
        _departmentPersonLinkRepository ?? (_departmentPersonLinkRepository = _serviceProvider.GetRequiredService<IDepartmentPersonLinkRepository>());
    
    /// <inheritdoc />
    public IDepartmentLevelLinkRepository DepartmentLevelLinkRepository => 
        _departmentLevelLinkRepository ?? (_departmentLevelLinkRepository = _serviceProvider.GetRequiredService<IDepartmentLevelLinkRepository>());
    
    /// <inheritdoc />
    public IDepartmentPropertySchemaRepository DepartmentPropertySchemaRepository => 
        _departmentPropertySchemaRepository ?? (_departmentPropertySchemaRepository = _serviceProvider.GetRequiredService<IDepartmentPropertySchemaRepository>());

    /// <inheritdoc />
    public IDepartmentPropertyLinkRepository DepartmentPropertyLinkRepository => 
        _departmentPropertyLinkRepository ?? (_departmentPropertyLinkRepository = _serviceProvider.GetRequiredService<IDepartmentPropertyLinkRepository>());

    /// <inheritdoc />
    public IDepartmentPropertySchemaLinkRepository DepartmentPropertySchemaLinkRepository => 
        _departmentPropertySchemaLinkRepository ?? (_departmentPropertySchemaLinkRepository = _serviceProvider.GetRequiredService<IDepartmentPropertySchemaLinkRepository>());

    /// <inheritdoc />
    public IPersonRepository PersonRepository => 
        _personRepository ?? (_personRepository = _serviceProvider.GetRequiredService<IPersonRepository>());
    
    /// <inheritdoc />
    public IPersonPropertyRepository PersonPropertyRepository => 
        _personPropertyRepository ?? (_personPropertyRepository = _serviceProvider.GetRequiredService<IPersonPropertyRepository>());
    
    /// <inheritdoc />
    public IPersonPropertyLinkRepository PersonPropertyLinkRepository => 
        _personPropertyLinkRepository ?? (_personPropertyLinkRepository = _serviceProvider.GetRequiredService<IPersonPropertyLinkRepository>());

    /// <inheritdoc />
    public IPersonPropertySchemaRepository PersonPropertySchemaRepository => 
        _personPropertySchemaRepository ?? (_personPropertySchemaRepository = _serviceProvider.GetRequiredService<IPersonPropertySchemaRepository>());
    
    /// <inheritdoc />
    public IPersonPropertySchemaLinkRepository PersonPropertySchemaLinkRepository => 
        _personPropertySchemaLinkRepository ?? (_personPropertySchemaLinkRepository = _serviceProvider.GetRequiredService<IPersonPropertySchemaLinkRepository>());
    
    /// <inheritdoc />
    public IPersonLevelLinkRepository PersonLevelLinkRepository => 
        _personLevelLinkRepository ?? (_personLevelLinkRepository = _serviceProvider.GetRequiredService<IPersonLevelLinkRepository>());
    
    /// <inheritdoc />
    public IPersonIdentifierLinkRepository PersonIdentifierLinkRepository => 
        _personIdentifierLinkRepository ?? (_personIdentifierLinkRepository = _serviceProvider.GetRequiredService<IPersonIdentifierLinkRepository>());

    /// <inheritdoc />
    public IBiometricRepository BiometricsRepository => 
        _biometricRepository ?? (_biometricRepository = _serviceProvider.GetRequiredService<IBiometricRepository>());
    
    /// <inheritdoc />
    public IBiometricLevelLinkRepository BiometricLevelLinkRepository => 
        _biometricLevelLinkRepository ?? (_biometricLevelLinkRepository = _serviceProvider.GetRequiredService<IBiometricLevelLinkRepository>());
    
    /// <inheritdoc />
    public IIdentifierRepository IdentifiersRepository => 
        _identifiersRepository ?? (_identifiersRepository = _serviceProvider.GetRequiredService<IIdentifierRepository>());
    
    /// <inheritdoc />
    public IIdentifierPropertySchemaRepository IdentifierPropertySchemaRepository => 
        _identifierPropertySchemaRepository ?? (_identifierPropertySchemaRepository = _serviceProvider.GetRequiredService<IIdentifierPropertySchemaRepository>());
    
    /// <inheritdoc />
    public IIdentifierPropertyRepository IdentifierPropertyRepository => 
        _identifierPropertyRepository ?? (_identifierPropertyRepository = _serviceProvider.GetRequiredService<IIdentifierPropertyRepository>());

    /// <inheritdoc />
    public IIdentifierLevelLinkRepository IdentifierLevelLinkRepository => 
        _identifierLevelLinkRepository ?? (_identifierLevelLinkRepository = _serviceProvider.GetRequiredService<IIdentifierLevelLinkRepository>());

    /// <inheritdoc />
    public IIdentifierPropertySchemaLinkRepository IdentifierPropertySchemaLinkRepository => 
        _identifierPropertySchemaLinkRepository ?? (_identifierPropertySchemaLinkRepository = _serviceProvider.GetRequiredService<IIdentifierPropertySchemaLinkRepository>());
    
    /// <inheritdoc />
    public IPhotoRepository PhotosRepository => 
        _photosRepository ?? (_photosRepository = _serviceProvider.GetRequiredService<IPhotoRepository>());
    
    /// <inheritdoc />
    public IPinCodeRepository PinCodesRepository => 
        _pinCodesRepository ?? (_pinCodesRepository = _serviceProvider.GetRequiredService<IPinCodeRepository>());
    
    /// <inheritdoc />
    public IPropertyCategoryRepository PropertyCategoriesRepository => 
        _propertyCategoriesRepository ?? (_propertyCategoriesRepository = _serviceProvider.GetRequiredService<IPropertyCategoryRepository>());
    
    /// <inheritdoc />
    public IThumbnailRepository ThumbnailRepository => 
        _thumbnailRepository ?? (_thumbnailRepository = _serviceProvider.GetRequiredService<IThumbnailRepository>());
    
    /// <inheritdoc />
    public IVehicleRepository VehicleRepository => 
        _vehicleRepository ?? (_vehicleRepository = _serviceProvider.GetRequiredService<IVehicleRepository>());
    
    /// <inheritdoc />
    public IPassageLogRepository PassageLogRepository =>
        _passageLogsRepository ?? (_passageLogsRepository = _serviceProvider.GetRequiredService<IPassageLogRepository>());

    /// <inheritdoc />
    public IRegionRepository RegionsRepository => 
        _regionsRepository ?? (_regionsRepository = _serviceProvider.GetRequiredService<IRegionRepository>());
    
    /// <inheritdoc />
    public IRegionPersonRepository RegionPersonRepository => 
        _regionPersonRepository ?? (_regionPersonRepository = _serviceProvider.GetRequiredService<IRegionPersonRepository>());
    
    /// <inheritdoc />
    public ITimezoneRepository TimezonesRepository =>
        _timezonesRepository ?? (_timezonesRepository = _serviceProvider.GetRequiredService<ITimezoneRepository>());
    
    /// <inheritdoc />
    public ITimezonePropertySchemaRepository TimezonePropertySchemaRepository => 
        _timezonePropertySchemaRepository ?? (_timezonePropertySchemaRepository = _serviceProvider.GetRequiredService<ITimezonePropertySchemaRepository>());

    /// <inheritdoc />
    public ITimezonePropertyRepository TimezonePropertyRepository => 
        _timezonePropertyRepository ?? (_timezonePropertyRepository = _serviceProvider.GetRequiredService<ITimezonePropertyRepository>());
    
    /// <inheritdoc />
    public ITimezonePropertySchemaLinkRepository TimezonePropertySchemaLinkRepository => 
        _timezonePropertySchemaLinkRepository ?? (_timezonePropertySchemaLinkRepository = _serviceProvider.GetRequiredService<ITimezonePropertySchemaLinkRepository>());

    /// <inheritdoc />
    public ITimezoneIntervalRepository TimezoneIntervalsRepository => 
        _timezoneIntervalsRepository ?? (_timezoneIntervalsRepository = _serviceProvider.GetRequiredService<ITimezoneIntervalRepository>());

    /// <inheritdoc />
    public ITimezoneIntervalPropertySchemaRepository TimezoneIntervalPropertySchemaRepository => 
        _timezoneIntervalPropertySchemaRepository ?? (_timezoneIntervalPropertySchemaRepository = _serviceProvider.GetRequiredService<ITimezoneIntervalPropertySchemaRepository>());

    /// <inheritdoc />
    public ITimezoneIntervalPropertyRepository TimezoneIntervalPropertyRepository =>
        _timezoneIntervalPropertyRepository ?? (_timezoneIntervalPropertyRepository = _serviceProvider.GetRequiredService<ITimezoneIntervalPropertyRepository>());

    /// <inheritdoc />
    public ITimezoneIntervalPropertySchemaLinkRepository TimezoneIntervalPropertySchemaLinkRepository =>
        _timezoneIntervalPropertySchemaLinkRepository ?? (_timezoneIntervalPropertySchemaLinkRepository = _serviceProvider.GetRequiredService<ITimezoneIntervalPropertySchemaLinkRepository>());

    /// <inheritdoc />
    public ITimezoneShiftworkIntervalRepository TimezoneShiftworkIntervalsRepository => 
        _timezoneShiftworkIntervalsRepository ?? (_timezoneShiftworkIntervalsRepository = _serviceProvider.GetRequiredService<ITimezoneShiftworkIntervalRepository>());

    /// <inheritdoc />
    public ITimezoneShiftworkIntervalPropertySchemaRepository TimezoneShiftworkIntervalPropertySchemaRepository =>
        _timezoneShiftworkIntervalPropertySchemaRepository ?? (_timezoneShiftworkIntervalPropertySchemaRepository = _serviceProvider.GetRequiredService<ITimezoneShiftworkIntervalPropertySchemaRepository>());
    
    /// <inheritdoc />
    public ITimezoneShiftworkIntervalPropertyRepository TimezoneShiftworkIntervalPropertyRepository =>
        _timezoneShiftworkIntervalPropertyRepository ?? (_timezoneShiftworkIntervalPropertyRepository = _serviceProvider.GetRequiredService<ITimezoneShiftworkIntervalPropertyRepository>());
        
    /// <inheritdoc />
    public ITimezoneShiftworkIntervalPropertySchemaLinkRepository TimezoneShiftworkIntervalPropertySchemaLinkRepository =>
        _timezoneShiftworkIntervalPropertySchemaLinkRepository ?? (_timezoneShiftworkIntervalPropertySchemaLinkRepository = _serviceProvider.GetRequiredService<ITimezoneShiftworkIntervalPropertySchemaLinkRepository>());
    
    /// <inheritdoc />
    public ILevelRepository LevelRepository =>
        _levelRepository ?? (_levelRepository = _serviceProvider.GetRequiredService<ILevelRepository>());

    /// <inheritdoc />
    public ILevelPropertySchemaRepository LevelPropertySchemaRepository =>
        _levelPropertySchemaRepository ?? (_levelPropertySchemaRepository = _serviceProvider.GetRequiredService<ILevelPropertySchemaRepository>());

    /// <inheritdoc />
    public ILevelPropertyRepository LevelPropertyRepository =>
        _levelPropertyRepository ?? (_levelPropertyRepository = _serviceProvider.GetRequiredService<ILevelPropertyRepository>());
    
    /// <inheritdoc />
    public ILevelPropertySchemaLinkRepository LevelPropertySchemaLinkRepository =>
        _levelPropertySchemaLinkRepository ?? (_levelPropertySchemaLinkRepository = _serviceProvider.GetRequiredService<ILevelPropertySchemaLinkRepository>());
    
    /// <inheritdoc />
    public IAccessPointRepository AccessPointsRepository =>
        _accessPointsRepository ?? (_accessPointsRepository = _serviceProvider.GetRequiredService<IAccessPointRepository>());
    
    /// <inheritdoc />
    public IAccessPointPropertySchemaRepository AccessPointPropertySchemaRepository =>
        _accessPointPropertySchemaRepository ?? (_accessPointPropertySchemaRepository = _serviceProvider.GetRequiredService<IAccessPointPropertySchemaRepository>());

    /// <inheritdoc />
    public IAccessPointPropertyRepository AccessPointPropertyRepository =>
        _accessPointPropertyRepository ?? (_accessPointPropertyRepository = _serviceProvider.GetRequiredService<IAccessPointPropertyRepository>());
    
    /// <inheritdoc />
    public IAccessPointPropertySchemaLinkRepository AccessPointPropertySchemaLinkRepository =>
        _accessPointPropertySchemaLinkRepository ?? (_accessPointPropertySchemaLinkRepository = _serviceProvider.GetRequiredService<IAccessPointPropertySchemaLinkRepository>());
    #endregion
}
