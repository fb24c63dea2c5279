/*
 * Declares the repository contracts as empty interfaces over three generic bases. IRepository
 * takes an output model and a filter options type and serves entities. IReadableRepository takes
 * an output model and a filter and serves property values. ILinkRepository takes a single output
 * type and serves relations between entities. None of these interfaces adds a member, so
 * everything comes from the base it closes, and changing a base changes every interface built on
 * it.
 */
using ixraren.data.am.module.models;

namespace ixraren.data.am.module.repositories.interfaces;

// One interface per repository that IUnitOfWork hands out; each only names its models.

public interface IDepartmentRepository : IRepository<DepartmentOutput, DepartmentFilterOptions> { }
/// <summary>
/// Each of the seventeen entity repositories here pairs an output model with a filter options type
/// of its own, so they can be told apart by their type arguments.
/// </summary>
public interface IPersonRepository : IRepository<PersonOutput, PersonFilterOptions> { }
public interface IBiometricRepository : IRepository<BiometricOutput, BiometricFilterOptions> { }
public interface IIdentifierRepository : IRepository<IdentifierOutput, IdentifierFilterOptions> { }
public interface ILevelRepository : IRepository<LevelOutput, LevelFilterOptions> { }
public interface IAccessPointRepository : IRepository<AccessPointOutput, AccessPointFilterOptions> { }
public interface ITimezoneRepository : IRepository<TimezoneOutput, TimezoneFilterOptions> { }
public interface ITimezoneIntervalRepository : IRepository<TimezoneIntervalOutput, TimezoneIntervalFilterOptions> { }
public interface ITimezoneShiftworkIntervalRepository : IRepository<TimezoneShiftworkIntervalOutput, TimezoneShiftworkIntervalFilterOptions> { }
public interface IPhotoRepository : IRepository<PhotoOutput, PhotoFilterOptions> { }
public interface IPinCodeRepository : IRepository<PinCodeOutput, PinCodeFilterOptions> { }
public interface IPropertyCategoryRepository : IRepository<PropertyCategoryOutput, PropertyCategoryFilterOptions> { }
public interface IThumbnailRepository : IRepository<ThumbnailOutput, ThumbnailFilterOptions> { }
public interface IVehicleRepository : IRepository<VehicleOutput, VehicleFilterOptions> { }
public interface IRegionRepository : IRepository<RegionOutput, RegionFilterOptions> { }
public interface IPassageLogRepository : IRepository<PassageLogOutput, PassageLogFilterOptions> { }
/// <summary>
/// Region-person links use the full entity base with filter options, not ILinkRepository like the
/// links further down.
/// </summary>
public interface IRegionPersonRepository : IRepository<RegionPersonLinkOutput, RegionPersonLinkFilterOptions> { }

/// <summary>
/// Property values are reached through IReadableRepository. All eight property repositories share
/// EntryPropertyOutput and PropertyBindingFilterOutput.
/// </summary>
public interface IDepartmentPropertyRepository : IReadableRepository<EntryPropertyOutput, PropertyBindingFilterOutput> { }
/// <summary>
/// All eight schema repositories close IRepository with the same PropertySchemaOutput and
/// PropertySchemaFilterOptions. Only the interface type separates one entity kind's schemas from
/// another's.
/// </summary>
public interface IDepartmentPropertySchemaRepository : IRepository<PropertySchemaOutput, PropertySchemaFilterOptions> { }
/// <summary>
/// The trio of property, schema and schema link repeats for each entity kind, from departments down
/// to timezone shift-work intervals. Each schema link exposes EntryPropertySchemaOutput.
/// </summary>
public interface IDepartmentPropertySchemaLinkRepository : ILinkRepository<EntryPropertySchemaOutput> { }
public interface IPersonPropertyRepository : IReadableRepository<EntryPropertyOutput, PropertyBindingFilterOutput> { }
public interface IPersonPropertySchemaRepository : IRepository<PropertySchemaOutput, PropertySchemaFilterOptions> { }
public interface IPersonPropertySchemaLinkRepository : ILinkRepository<EntryPropertySchemaOutput> { }
public interface IIdentifierPropertyRepository : IReadableRepository<EntryPropertyOutput, PropertyBindingFilterOutput> { }
public interface IIdentifierPropertySchemaRepository : IRepository<PropertySchemaOutput, PropertySchemaFilterOptions> { }
public interface IIdentifierPropertySchemaLinkRepository : ILinkRepository<EntryPropertySchemaOutput> { }
public interface ILevelPropertyRepository : IReadableRepository<EntryPropertyOutput, PropertyBindingFilterOutput> { }
public interface ILevelPropertySchemaRepository : IRepository<PropertySchemaOutput, PropertySchemaFilterOptions> { }
public interface ILevelPropertySchemaLinkRepository : ILinkRepository<EntryPropertySchemaOutput> { }
public interface IAccessPointPropertyRepository : IReadableRepository<EntryPropertyOutput, PropertyBindingFilterOutput> { }
public interface IAccessPointPropertySchemaRepository : IRepository<PropertySchemaOutput, PropertySchemaFilterOptions> { }
public interface IAccessPointPropertySchemaLinkRepository : ILinkRepository<EntryPropertySchemaOutput> { }
public interface ITimezonePropertyRepository : IReadableRepository<EntryPropertyOutput, PropertyBindingFilterOutput> { }
public interface ITimezonePropertySchemaRepository : IRepository<PropertySchemaOutput, PropertySchemaFilterOptions> { }
public interface ITimezonePropertySchemaLinkRepository : ILinkRepository<EntryPropertySchemaOutput> { }
public interface ITimezoneIntervalPropertyRepository : IReadableRepository<EntryPropertyOutput, PropertyBindingFilterOutput> { }
public interface ITimezoneIntervalPropertySchemaRepository : IRepository<PropertySchemaOutput, PropertySchemaFilterOptions> { }
public interface ITimezoneIntervalPropertySchemaLinkRepository : ILinkRepository<EntryPropertySchemaOutput> { }
public interface ITimezoneShiftworkIntervalPropertyRepository : IReadableRepository<EntryPropertyOutput, PropertyBindingFilterOutput> { }
public interface ITimezoneShiftworkIntervalPropertySchemaRepository : IRepository<PropertySchemaOutput, PropertySchemaFilterOptions> { }
public interface ITimezoneShiftworkIntervalPropertySchemaLinkRepository : ILinkRepository<EntryPropertySchemaOutput> { }

/// <summary>
/// Link repositories take only an output type and have no filter options type. They cover the links
/// among departments, people, levels, identifiers and biometrics.
/// </summary>
public interface IDepartmentLevelLinkRepository : ILinkRepository<DepartmentLevelOutput> { }
/// <summary>
/// These two output types are qualified with implements and resolved from an enclosing namespace
/// rather than the models import.
/// </summary>
public interface IDepartmentDepartmentLinkRepository : ILinkRepository<implements.DepartmentDepartmentsOutput> { }
public interface IDepartmentPersonLinkRepository : ILinkRepository<implements.DepartmentPeopleOutput> { }
/// <summary>
/// Department and person property links reuse EntryPropertyOutput, the same output as the property
/// repositories above.
/// </summary>
public interface IDepartmentPropertyLinkRepository : ILinkRepository<EntryPropertyOutput> { }
public interface IPersonPropertyLinkRepository : ILinkRepository<EntryPropertyOutput> { }
public interface IPersonLevelLinkRepository : ILinkRepository<PersonLevelOutput> { }
public interface IPersonIdentifierLinkRepository : ILinkRepository<PersonIdentifierOutput> { }
public interface IBiometricLevelLinkRepository : ILinkRepository<BiometricLevelOutput> { }
public interface IIdentifierLevelLinkRepository : ILinkRepository<IdentifierLevelOutput> { }
