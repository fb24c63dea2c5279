/*
 * Gathers the module's repositories behind one object, alongside save and transaction calls. Most
 * repositories come in groups per entity: the entity repository, then its property schema,
 * property and link repositories. Photos, PIN codes, property categories, thumbnails, vehicles and
 * passage logs each have one repository, and regions have two. All properties are get-only.
 * SaveChanges and the three transaction methods take only a cancellation token, so the state they
 * act on belongs to the implementation rather than being passed in.
 */
using ixraren.data.am.module.repositories.interfaces;

namespace ixraren.data.am.module.services;

public interface IUnitOfWork {
    /// <summary>
    /// Department group: the entity, schema, property and level link repositories, plus
    /// department-to-department, person, property and schema link repositories.
    /// </summary>
    IDepartmentRepository DepartmentsRepository { get; }
 
    IDepartmentPropertySchemaRepository DepartmentPropertySchemaRepository { get; }
   
    IDepartmentPropertyRepository DepartmentPropertyRepository { get; }
   
    IDepartmentLevelLinkRepository DepartmentLevelLinkRepository { get; }
 
    IDepartmentDepartmentLinkRepository DepartmentDepartmentLinkRepository { get; }
 
    IDepartmentPersonLinkRepository DepartmentPersonLinkRepository { get; }
 
    IDepartmentPropertyLinkRepository DepartmentPropertyLinkRepository { get; }
 
    IDepartmentPropertySchemaLinkRepository DepartmentPropertySchemaLinkRepository { get; }

    /// <summary>
    /// Person group. Like departments, it has both a property link and a property schema link
    /// repository, and these are the only two groups with a property link repository.
    /// </summary>
    IPersonRepository PersonRepository { get; }
 
    IPersonPropertySchemaRepository PersonPropertySchemaRepository { get; }
   
    IPersonPropertyRepository PersonPropertyRepository { get; }
   
    IPersonPropertyLinkRepository PersonPropertyLinkRepository { get; }
 
    IPersonPropertySchemaLinkRepository PersonPropertySchemaLinkRepository { get; }
 
    IPersonLevelLinkRepository PersonLevelLinkRepository { get; }
   
    IPersonIdentifierLinkRepository PersonIdentifierLinkRepository { get; }

    /// <summary>
    /// Property names mix plural and singular: IBiometricRepository is exposed as
    /// BiometricsRepository and IIdentifierRepository as IdentifiersRepository, while
    /// IPersonRepository stays PersonRepository.
    /// </summary>
    IBiometricRepository BiometricsRepository { get; }
    
    IBiometricLevelLinkRepository BiometricLevelLinkRepository { get; }

    IIdentifierRepository IdentifiersRepository { get; }
    IIdentifierPropertySchemaRepository IdentifierPropertySchemaRepository { get; }
 
    IIdentifierPropertyRepository IdentifierPropertyRepository { get; }
    
    IIdentifierLevelLinkRepository IdentifierLevelLinkRepository { get; }
  
    IIdentifierPropertySchemaLinkRepository IdentifierPropertySchemaLinkRepository { get; }

    IPhotoRepository PhotosRepository { get; }

    IPinCodeRepository PinCodesRepository { get; }

    IPropertyCategoryRepository PropertyCategoriesRepository { get; }

    IThumbnailRepository ThumbnailRepository { get; }
    
    IVehicleRepository VehicleRepository { get; }
    
    IPassageLogRepository PassageLogRepository { get; }
    
    IRegionRepository RegionsRepository { get; }
    
    IRegionPersonRepository RegionPersonRepository { get; }
    
    /// <summary>
    /// Timezones, timezone intervals and shiftwork intervals each have a schema, a property and a
    /// schema link repository.
    /// </summary>
    ITimezoneRepository TimezonesRepository { get; }
    
    ITimezonePropertySchemaRepository TimezonePropertySchemaRepository { get; }
    
    ITimezonePropertyRepository TimezonePropertyRepository { get; }

    ITimezonePropertySchemaLinkRepository TimezonePropertySchemaLinkRepository { get; }
 
    ITimezoneIntervalRepository TimezoneIntervalsRepository { get; }
 
    ITimezoneIntervalPropertySchemaRepository TimezoneIntervalPropertySchemaRepository { get; }
 
    ITimezoneIntervalPropertyRepository TimezoneIntervalPropertyRepository { get; }
 
    ITimezoneIntervalPropertySchemaLinkRepository TimezoneIntervalPropertySchemaLinkRepository { get; }
  
    ITimezoneShiftworkIntervalRepository TimezoneShiftworkIntervalsRepository { get; }
 
    ITimezoneShiftworkIntervalPropertySchemaRepository TimezoneShiftworkIntervalPropertySchemaRepository { get; }

    ITimezoneShiftworkIntervalPropertyRepository TimezoneShiftworkIntervalPropertyRepository { get; }
   
    ITimezoneShiftworkIntervalPropertySchemaLinkRepository TimezoneShiftworkIntervalPropertySchemaLinkRepository { get; }
    
    ILevelRepository LevelRepository { get; }

    ILevelPropertySchemaRepository LevelPropertySchemaRepository { get; }

    ILevelPropertyRepository LevelPropertyRepository { get; }

    ILevelPropertySchemaLinkRepository LevelPropertySchemaLinkRepository { get; }
    
    IAccessPointRepository AccessPointsRepository { get; }
 
    IAccessPointPropertySchemaRepository AccessPointPropertySchemaRepository { get; }
 
    IAccessPointPropertyRepository AccessPointPropertyRepository { get; }
    
    IAccessPointPropertySchemaLinkRepository AccessPointPropertySchemaLinkRepository { get; }

    ValueTask SaveChanges(CancellationToken token);

    /// <summary>
    /// Returns an IAsyncDisposable, so the caller can hold it in an await using block, which
    /// disposes it on exit, including when an exception is thrown.
    /// </summary>
    ValueTask<IAsyncDisposable> RunTransaction(CancellationToken token);

    /// <summary>
    /// The transaction to commit is not passed in; it is whichever one the implementation holds,
    /// and the same goes for RollbackTransaction.
    /// </summary>
    ValueTask CommitTransaction(CancellationToken token);
   
    ValueTask RollbackTransaction(CancellationToken token);   
}
