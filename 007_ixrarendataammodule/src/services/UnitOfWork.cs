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
    /// All repositories resolved below share this context only if the container gives them the same
    /// scoped instance; SaveChanges and the transaction act on this context alone.
    /// </summary>
    private AmContext tx;

    /// <summary>
    /// Each repository property asks this provider on its first read and keeps the answer, so the
    /// provider's lifetime must cover every first read.
    /// </summary>
    private IServiceProvider ty;
    /// <summary>
    /// Receives the changes detected on each save, after the database write has completed.
    /// </summary>
    private ITrackingRepository tz;

    // structure branch
    private  IDepartmentRepository _departmentsRepository;
    /// <summary>
    /// Every repository field below starts null and is filled by the matching property on first
    /// read; a field stays null when its property is never read, so the fields should not be read
    /// directly.
    /// </summary>
    private  IDepartmentPropertySchemaRepository _departmentPropertySchemaRepository;
    private  IDepartmentPropertyRepository _departmentPropertyRepository;
    private  IDepartmentPropertyLinkRepository _departmentPropertyLinkRepository;
    private  IDepartmentPropertySchemaLinkRepository _departmentPropertySchemaLinkRepository;
    private  IDepartmentLevelLinkRepository _departmentLevelLinkRepository;
    private  IDepartmentDepartmentLinkRepository _departmentDepartmentLinkRepository;
    private  IDepartmentPersonLinkRepository _departmentPersonLinkRepository;

    // staff branch
    private  IPersonRepository _personRepository;
    /// <summary>
    /// The property getters use ??, so a resolved repository is reused for the rest of this unit of
    /// work's life and no later registration change reaches it.
    /// </summary>
    private  IPersonPropertySchemaRepository _personPropertySchemaRepository;
    private  IPersonPropertyRepository _personPropertyRepository;
    private  IPersonPropertyLinkRepository _personPropertyLinkRepository;
    private  IPersonPropertySchemaLinkRepository _personPropertySchemaLinkRepository;
    private IPersonLevelLinkRepository _personLevelLinkRepository;
    private IPersonIdentifierLinkRepository _personIdentifierLinkRepository;

    // person identifier
    public IBiometricRepository _biometricRepository;
    /// <summary>
    /// This field and the biometric field above are public, so outside code can replace or clear
    /// them; a cleared field is resolved again on the next property read.
    /// </summary>
    public IBiometricLevelLinkRepository _biometricLevelLinkRepository;
    /// <summary>
    /// Lazy creation means an unregistered repository type fails only when its property is first
    /// read, not when the unit of work is built. GetRequiredService throws in that case instead of
    /// returning null.
    /// </summary>
    private  IIdentifierRepository _identifiersRepository;
    private  IIdentifierPropertySchemaRepository _identifierPropertySchemaRepository;
    private  IIdentifierPropertyRepository _identifierPropertyRepository;
    private  IIdentifierLevelLinkRepository _identifierLevelLinkRepository;
    private  IIdentifierPropertySchemaLinkRepository _identifierPropertySchemaLinkRepository;
    private  IPhotoRepository _photosRepository;
    private  IPinCodeRepository _pinCodesRepository;
    /// <summary>
    /// Property categories have no schema, link or level store here; they sit alone among the
    /// identifier fields.
    /// </summary>
    private  IPropertyCategoryRepository _propertyCategoriesRepository;
    private  IThumbnailRepository _thumbnailRepository;
    private  IVehicleRepository _vehicleRepository;
    /// <summary>
    /// The passage log store sits with the identifier stores but has no property or link
    /// companions.
    /// </summary>
    private  IPassageLogRepository _passageLogsRepository;

    // regions & timezones branch
    private  IRegionRepository _regionsRepository;
    /// <summary>
    /// The region person store links regions to people and has no schema or property stores of its
    /// own.
    /// </summary>
    private IRegionPersonRepository _regionPersonRepository;
    private  ITimezoneRepository _timezonesRepository;
    private  ITimezonePropertySchemaRepository _timezonePropertySchemaRepository;
    private  ITimezonePropertyRepository _timezonePropertyRepository;
    private  ITimezonePropertySchemaLinkRepository _timezonePropertySchemaLinkRepository;
    /// <summary>
    /// Timezones, their intervals and their shift-work intervals each follow the same four-part
    /// pattern: the item itself, a property schema, properties, and a schema link.
    /// </summary>
    private  ITimezoneIntervalRepository _timezoneIntervalsRepository;
    private  ITimezoneIntervalPropertySchemaRepository _timezoneIntervalPropertySchemaRepository;
    private  ITimezoneIntervalPropertyRepository _timezoneIntervalPropertyRepository;
    private  ITimezoneIntervalPropertySchemaLinkRepository _timezoneIntervalPropertySchemaLinkRepository;
    private  ITimezoneShiftworkIntervalRepository _timezoneShiftworkIntervalsRepository;
    private  ITimezoneShiftworkIntervalPropertySchemaRepository _timezoneShiftworkIntervalPropertySchemaRepository;
    private  ITimezoneShiftworkIntervalPropertyRepository _timezoneShiftworkIntervalPropertyRepository;
    private  ITimezoneShiftworkIntervalPropertySchemaLinkRepository _timezoneShiftworkIntervalPropertySchemaLinkRepository;

    // levels
    private  ILevelRepository _levelRepository;
    /// <summary>
    /// Levels have no plain property link store, unlike departments and people; only the schema
    /// link exists.
    /// </summary>
    private  ILevelPropertySchemaRepository _levelPropertySchemaRepository;
    private  ILevelPropertyRepository _levelPropertyRepository;
    private  ILevelPropertySchemaLinkRepository _levelPropertySchemaLinkRepository;

    // accesspoints
    private  IAccessPointRepository _accessPointsRepository;
    /// <summary>
    /// Access points follow the same pattern as levels, with a schema link but no plain property
    /// link store.
    /// </summary>
    private  IAccessPointPropertySchemaRepository _accessPointPropertySchemaRepository;
    private  IAccessPointPropertyRepository _accessPointPropertyRepository;
    private  IAccessPointPropertySchemaLinkRepository _accessPointPropertySchemaLinkRepository;

    // transactions
    private IDbContextTransaction? _transaction;

    // constructor
    public UnitOfWork(AmContext context, IServiceProvider serviceProvider, ITrackingRepository trackingRepository)
    {
        // store ref
        tx = context;
        // The provider is stored rather than used here, so building a unit of work resolves no
        // repositories at all.
        ty = serviceProvider;
        // The tracking repository is resolved once, at construction, unlike the repositories,
        // which are created on first use.
        tz = trackingRepository;
    }

    #region repositories for unit of work
    /// <inheritdoc />
    public IDepartmentRepository DepartmentsRepository => 
        _departmentsRepository ?? (_departmentsRepository = ty.GetRequiredService<IDepartmentRepository>());
    
    /// <inheritdoc />
    public IDepartmentPropertyRepository DepartmentPropertyRepository => 
        _departmentPropertyRepository ?? (_departmentPropertyRepository = ty.GetRequiredService<IDepartmentPropertyRepository>());

    /// <inheritdoc />
    public IDepartmentDepartmentLinkRepository DepartmentDepartmentLinkRepository => 
        _departmentDepartmentLinkRepository ?? (_departmentDepartmentLinkRepository = ty.GetRequiredService<IDepartmentDepartmentLinkRepository>());

    /// <inheritdoc />
    public IDepartmentPersonLinkRepository DepartmentPersonLinkRepository => 
        _departmentPersonLinkRepository ?? (_departmentPersonLinkRepository = ty.GetRequiredService<IDepartmentPersonLinkRepository>());
    
    /// <inheritdoc />
    public IDepartmentLevelLinkRepository DepartmentLevelLinkRepository => 
        _departmentLevelLinkRepository ?? (_departmentLevelLinkRepository = ty.GetRequiredService<IDepartmentLevelLinkRepository>());
    
    /// <inheritdoc />
    public IDepartmentPropertySchemaRepository DepartmentPropertySchemaRepository => 
        _departmentPropertySchemaRepository ?? (_departmentPropertySchemaRepository = ty.GetRequiredService<IDepartmentPropertySchemaRepository>());

    /// <inheritdoc />
    public IDepartmentPropertyLinkRepository DepartmentPropertyLinkRepository => 
        _departmentPropertyLinkRepository ?? (_departmentPropertyLinkRepository = ty.GetRequiredService<IDepartmentPropertyLinkRepository>());

    /// <inheritdoc />
    public IDepartmentPropertySchemaLinkRepository DepartmentPropertySchemaLinkRepository => 
        _departmentPropertySchemaLinkRepository ?? (_departmentPropertySchemaLinkRepository = ty.GetRequiredService<IDepartmentPropertySchemaLinkRepository>());

    /// <inheritdoc />
    public IPersonRepository PersonRepository => 
        _personRepository ?? (_personRepository = ty.GetRequiredService<IPersonRepository>());
    
    /// <inheritdoc />
    public IPersonPropertyRepository PersonPropertyRepository => 
        _personPropertyRepository ?? (_personPropertyRepository = ty.GetRequiredService<IPersonPropertyRepository>());
    
    /// <inheritdoc />
    public IPersonPropertyLinkRepository PersonPropertyLinkRepository => 
        _personPropertyLinkRepository ?? (_personPropertyLinkRepository = ty.GetRequiredService<IPersonPropertyLinkRepository>());

    /// <inheritdoc />
    public IPersonPropertySchemaRepository PersonPropertySchemaRepository => 
        _personPropertySchemaRepository ?? (_personPropertySchemaRepository = ty.GetRequiredService<IPersonPropertySchemaRepository>());
    
    /// <inheritdoc />
    public IPersonPropertySchemaLinkRepository PersonPropertySchemaLinkRepository => 
        _personPropertySchemaLinkRepository ?? (_personPropertySchemaLinkRepository = ty.GetRequiredService<IPersonPropertySchemaLinkRepository>());
    
    /// <inheritdoc />
    public IPersonLevelLinkRepository PersonLevelLinkRepository => 
        _personLevelLinkRepository ?? (_personLevelLinkRepository = ty.GetRequiredService<IPersonLevelLinkRepository>());
    
    /// <inheritdoc />
    public IPersonIdentifierLinkRepository PersonIdentifierLinkRepository => 
        _personIdentifierLinkRepository ?? (_personIdentifierLinkRepository = ty.GetRequiredService<IPersonIdentifierLinkRepository>());

    /// <inheritdoc />
    public IBiometricRepository BiometricsRepository => 
        _biometricRepository ?? (_biometricRepository = ty.GetRequiredService<IBiometricRepository>());
    
    /// <inheritdoc />
    public IBiometricLevelLinkRepository BiometricLevelLinkRepository => 
        _biometricLevelLinkRepository ?? (_biometricLevelLinkRepository = ty.GetRequiredService<IBiometricLevelLinkRepository>());
    
    /// <inheritdoc />
    public IIdentifierRepository IdentifiersRepository => 
        _identifiersRepository ?? (_identifiersRepository = ty.GetRequiredService<IIdentifierRepository>());
    
    /// <inheritdoc />
    public IIdentifierPropertySchemaRepository IdentifierPropertySchemaRepository => 
        _identifierPropertySchemaRepository ?? (_identifierPropertySchemaRepository = ty.GetRequiredService<IIdentifierPropertySchemaRepository>());
    
    /// <inheritdoc />
    public IIdentifierPropertyRepository IdentifierPropertyRepository => 
        _identifierPropertyRepository ?? (_identifierPropertyRepository = ty.GetRequiredService<IIdentifierPropertyRepository>());

    /// <inheritdoc />
    public IIdentifierLevelLinkRepository IdentifierLevelLinkRepository => 
        _identifierLevelLinkRepository ?? (_identifierLevelLinkRepository = ty.GetRequiredService<IIdentifierLevelLinkRepository>());

    /// <inheritdoc />
    public IIdentifierPropertySchemaLinkRepository IdentifierPropertySchemaLinkRepository => 
        _identifierPropertySchemaLinkRepository ?? (_identifierPropertySchemaLinkRepository = ty.GetRequiredService<IIdentifierPropertySchemaLinkRepository>());
    
    /// <inheritdoc />
    public IPhotoRepository PhotosRepository => 
        _photosRepository ?? (_photosRepository = ty.GetRequiredService<IPhotoRepository>());
    
    /// <inheritdoc />
    public IPinCodeRepository PinCodesRepository => 
        _pinCodesRepository ?? (_pinCodesRepository = ty.GetRequiredService<IPinCodeRepository>());
    
    /// <inheritdoc />
    public IPropertyCategoryRepository PropertyCategoriesRepository => 
        _propertyCategoriesRepository ?? (_propertyCategoriesRepository = ty.GetRequiredService<IPropertyCategoryRepository>());
    
    /// <inheritdoc />
    public IThumbnailRepository ThumbnailRepository => 
        _thumbnailRepository ?? (_thumbnailRepository = ty.GetRequiredService<IThumbnailRepository>());
    
    /// <inheritdoc />
    public IVehicleRepository VehicleRepository => 
        _vehicleRepository ?? (_vehicleRepository = ty.GetRequiredService<IVehicleRepository>());
    
    /// <inheritdoc />
    public IPassageLogRepository PassageLogRepository =>
        _passageLogsRepository ?? (_passageLogsRepository = ty.GetRequiredService<IPassageLogRepository>());

    /// <inheritdoc />
    public IRegionRepository RegionsRepository => 
        _regionsRepository ?? (_regionsRepository = ty.GetRequiredService<IRegionRepository>());
    
    /// <inheritdoc />
    public IRegionPersonRepository RegionPersonRepository => 
        _regionPersonRepository ?? (_regionPersonRepository = ty.GetRequiredService<IRegionPersonRepository>());
    
    /// <inheritdoc />
    public ITimezoneRepository TimezonesRepository =>
        _timezonesRepository ?? (_timezonesRepository = ty.GetRequiredService<ITimezoneRepository>());
    
    /// <inheritdoc />
    public ITimezonePropertySchemaRepository TimezonePropertySchemaRepository => 
        _timezonePropertySchemaRepository ?? (_timezonePropertySchemaRepository = ty.GetRequiredService<ITimezonePropertySchemaRepository>());

    /// <inheritdoc />
    public ITimezonePropertyRepository TimezonePropertyRepository => 
        _timezonePropertyRepository ?? (_timezonePropertyRepository = ty.GetRequiredService<ITimezonePropertyRepository>());
    
    /// <inheritdoc />
    public ITimezonePropertySchemaLinkRepository TimezonePropertySchemaLinkRepository => 
        _timezonePropertySchemaLinkRepository ?? (_timezonePropertySchemaLinkRepository = ty.GetRequiredService<ITimezonePropertySchemaLinkRepository>());

    /// <inheritdoc />
    public ITimezoneIntervalRepository TimezoneIntervalsRepository => 
        _timezoneIntervalsRepository ?? (_timezoneIntervalsRepository = ty.GetRequiredService<ITimezoneIntervalRepository>());

    /// <inheritdoc />
    public ITimezoneIntervalPropertySchemaRepository TimezoneIntervalPropertySchemaRepository => 
        _timezoneIntervalPropertySchemaRepository ?? (_timezoneIntervalPropertySchemaRepository = ty.GetRequiredService<ITimezoneIntervalPropertySchemaRepository>());

    /// <inheritdoc />
    public ITimezoneIntervalPropertyRepository TimezoneIntervalPropertyRepository =>
        _timezoneIntervalPropertyRepository ?? (_timezoneIntervalPropertyRepository = ty.GetRequiredService<ITimezoneIntervalPropertyRepository>());

    /// <inheritdoc />
    public ITimezoneIntervalPropertySchemaLinkRepository TimezoneIntervalPropertySchemaLinkRepository =>
        _timezoneIntervalPropertySchemaLinkRepository ?? (_timezoneIntervalPropertySchemaLinkRepository = ty.GetRequiredService<ITimezoneIntervalPropertySchemaLinkRepository>());

    /// <inheritdoc />
    public ITimezoneShiftworkIntervalRepository TimezoneShiftworkIntervalsRepository => 
        _timezoneShiftworkIntervalsRepository ?? (_timezoneShiftworkIntervalsRepository = ty.GetRequiredService<ITimezoneShiftworkIntervalRepository>());

    /// <inheritdoc />
    public ITimezoneShiftworkIntervalPropertySchemaRepository TimezoneShiftworkIntervalPropertySchemaRepository =>
        _timezoneShiftworkIntervalPropertySchemaRepository ?? (_timezoneShiftworkIntervalPropertySchemaRepository = ty.GetRequiredService<ITimezoneShiftworkIntervalPropertySchemaRepository>());
    
    /// <inheritdoc />
    public ITimezoneShiftworkIntervalPropertyRepository TimezoneShiftworkIntervalPropertyRepository =>
        _timezoneShiftworkIntervalPropertyRepository ?? (_timezoneShiftworkIntervalPropertyRepository = ty.GetRequiredService<ITimezoneShiftworkIntervalPropertyRepository>());
        
    /// <inheritdoc />
    public ITimezoneShiftworkIntervalPropertySchemaLinkRepository TimezoneShiftworkIntervalPropertySchemaLinkRepository =>
        _timezoneShiftworkIntervalPropertySchemaLinkRepository ?? (_timezoneShiftworkIntervalPropertySchemaLinkRepository = ty.GetRequiredService<ITimezoneShiftworkIntervalPropertySchemaLinkRepository>());
    
    /// <inheritdoc />
    public ILevelRepository LevelRepository =>
        _levelRepository ?? (_levelRepository = ty.GetRequiredService<ILevelRepository>());

    /// <inheritdoc />
    public ILevelPropertySchemaRepository LevelPropertySchemaRepository =>
        _levelPropertySchemaRepository ?? (_levelPropertySchemaRepository = ty.GetRequiredService<ILevelPropertySchemaRepository>());

    /// <inheritdoc />
    public ILevelPropertyRepository LevelPropertyRepository =>
        _levelPropertyRepository ?? (_levelPropertyRepository = ty.GetRequiredService<ILevelPropertyRepository>());
    
    /// <inheritdoc />
    public ILevelPropertySchemaLinkRepository LevelPropertySchemaLinkRepository =>
        _levelPropertySchemaLinkRepository ?? (_levelPropertySchemaLinkRepository = ty.GetRequiredService<ILevelPropertySchemaLinkRepository>());
    
    /// <inheritdoc />
    public IAccessPointRepository AccessPointsRepository =>
        _accessPointsRepository ?? (_accessPointsRepository = ty.GetRequiredService<IAccessPointRepository>());
    
    /// <inheritdoc />
    public IAccessPointPropertySchemaRepository AccessPointPropertySchemaRepository =>
        _accessPointPropertySchemaRepository ?? (_accessPointPropertySchemaRepository = ty.GetRequiredService<IAccessPointPropertySchemaRepository>());

    /// <inheritdoc />
    public IAccessPointPropertyRepository AccessPointPropertyRepository =>
        _accessPointPropertyRepository ?? (_accessPointPropertyRepository = ty.GetRequiredService<IAccessPointPropertyRepository>());
    
    /// <inheritdoc />
    public IAccessPointPropertySchemaLinkRepository AccessPointPropertySchemaLinkRepository =>
        _accessPointPropertySchemaLinkRepository ?? (_accessPointPropertySchemaLinkRepository = ty.GetRequiredService<IAccessPointPropertySchemaLinkRepository>());
    #endregion
}
