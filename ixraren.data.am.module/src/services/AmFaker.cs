/*
 * Builds fake access-management records for callers: each public method picks a Bogus faker class,
 * the model type it fills and an output type, then hands off to the single generic FakeData.
 * FakeData creates a new faker, generates one object under the caller's named rule sets plus
 * "default", and maps that object to the output type through the injected AutoMapper instance. The
 * mapper is the only state kept between calls, so calls need no order.
 */
using ixraren.data.am.module.faker;
using ixraren.data.am.module.models;
using AutoMapper;
using Bogus;

namespace ixraren.data.am.module.services;

public class AmFaker : IAmFaker
{
    /// <summary>
    /// Set once in the constructor and used only by FakeData, so the mapping configuration it
    /// carries decides which generated properties reach each output type.
    /// </summary>
    private IMapper _mapper;

    public AmFaker(IMapper mapper)
    {
        _mapper = mapper;
    }

    public LevelOutput FakeAccessLevel(params string[] rules)
    {
        // Each wrapper passes its params array through unchanged, so calling it with no arguments
        // yields an empty array and only the "default" rule set runs.
        return FakeData<AccessLevelFaker, AccessLevel, LevelOutput>(rules);
    }

    public AccessPointOutput FakeAccessPoint(params string[] rules)
    {
        return FakeData<AccessPointFaker, AccessPoint, AccessPointOutput>(rules);
    }

    public DepartmentOutput FakeDepartment(params string[] rules)
    {
        return FakeData<DepartmentFaker, Department, DepartmentOutput>(rules);
    }

    public DepartmentNoLinksOutput FakeDepartmentNoLinks(params string[] rules)
    {
        // Same faker and model as FakeDepartment. Only the target type differs, so what this
        // output leaves out depends on the AutoMapper configuration for DepartmentNoLinksOutput.
        return FakeData<DepartmentFaker, Department, DepartmentNoLinksOutput>(rules);
    }

    public IdentifierOutput FakeIdentifier(params string[] rules)
    {
        return FakeData<IdentifierFaker, Identifier, IdentifierOutput>(rules);
    }

    public PersonOutput FakePerson(params string[] rules)
    {
        return FakeData<PersonFaker, models.Person, PersonOutput>(rules);
    }

    public PhotoOutput FakePhoto(params string[] rules)
    {
        return FakeData<PhotoFaker, Photo, PhotoOutput>(rules);
    }

    public PinCodeOutput FakePinCode(params string[] rules)
    {
        return FakeData<PinCodeFaker, PinCode, PinCodeOutput>(rules);
    }

    public PropertyCategoryOutput FakePropertyCategory(params string[] rules)
    {
        return FakeData<PropertyCategoryFaker, PropertyCategory, PropertyCategoryOutput>(rules);
    }

    public PropertySchemaOutput FakeDepartmentPropertySchema(params string[] rules)
    {
        // The schema methods all return PropertySchemaOutput and differ only in faker and model,
        // so they depend on a mapping from each schema model to that one output type.
        return FakeData<DepartmentPropertySchemaFaker, DepartmentPropertySchema, PropertySchemaOutput>(rules);
    }

    public PropertySchemaOutput FakePersonPropertySchema(params string[] rules)
    {
        return FakeData<PersonPropertySchemaFaker, PersonPropertySchema, PropertySchemaOutput>(rules);
    }

    public PropertySchemaOutput FakeIdentifierPropertySchema(params string[] rules)
    {
        return FakeData<IdentifierPropertySchemaFaker, IdentifierPropertySchema, PropertySchemaOutput>(rules);
    }

    public PropertySchemaOutput FakeTimezonePropertySchema(params string[] rules)
    {
        return FakeData<TimezonePropertySchemaFaker, TimezonePropertySchema, PropertySchemaOutput>(rules);
    }

    public PropertySchemaOutput FakeTimezoneIntervalPropertySchema(params string[] rules)
    {
        return FakeData<TimezoneIntervalPropertySchemaFaker, TimezoneIntervalPropertySchema, PropertySchemaOutput>(rules);
    }
    
    public PropertySchemaOutput FakeTimezoneShiftworkIntervalPropertySchema(params string[] rules)
    {
        return FakeData<TimezoneShiftworkIntervalPropertySchemaFaker, TimezoneShiftworkIntervalPropertySchema, PropertySchemaOutput>(rules);
    }

    public PropertySchemaOutput FakeLevelPropertySchema(params string[] rules)
    {
        return FakeData<LevelPropertySchemaFaker, LevelPropertySchema, PropertySchemaOutput>(rules);
    }

    public PropertySchemaOutput FakeAccessPointPropertySchema(params string[] rules)
    {
        return FakeData<AccessPointPropertySchemaFaker, AccessPointPropertySchema, PropertySchemaOutput>(rules);
    }

    public EntryPropertyOutput FakeProperty(params string[] rules)
    {
        // The name says nothing about persons, but this method always generates a PersonProperty.
        return FakeData<PersonPropertyFaker, PersonProperty, EntryPropertyOutput>(rules);
    }

    public RegionOutput FakeRegion(params string[] rules)
    {
        return FakeData<RegionFaker, Region, RegionOutput>(rules);
    }

    public ThumbnailOutput FakeThumbnail(params string[] rules)
    {
        return FakeData<ThumbnailFaker, ThumbnailPhoto, ThumbnailOutput>(rules);
    }

    public TimezoneOutput FakeTimezone(params string[] rules)
    {
        return FakeData<TimezoneFaker, Timezone, TimezoneOutput>(rules);
    }

    public TimezoneIntervalOutput FakeTimezoneInterval(params string[] rules)
    {
        return FakeData<TimezoneIntervalFaker, TimezoneInterval, TimezoneIntervalOutput>(rules);
    }
    
    public TimezoneShiftworkIntervalOutput FakeTimezoneShiftworkInterval(params string[] rules)
    {
        return FakeData<TimezoneShiftworkIntervalFaker, TimezoneShiftworkInterval, TimezoneShiftworkIntervalOutput>(rules);
    }

    public VehicleOutput FakeVehicle(params string[] rules)
    {
        return FakeData<VehicleFaker, Vehicle, VehicleOutput>(rules);
    }
    
    public RegionPersonLinkOutput FakeRegionPersonLink(params string[] rules)
    {
        return FakeData<RegionPersonLinkFaker, RegionPersonLink, RegionPersonLinkOutput>(rules);
    }
    
    public PassageLogOutput FakePassageLog(params string[] rules)
    {
        return FakeData<PassageLogFaker, PassageLog, PassageLogOutput>(rules);
    }
    
    public BiometricOutput FakeBiometric(params string[] rules)
    {
        return FakeData<BiometricFaker, Biometric, BiometricOutput>(rules);
    }

    /// <summary>
    /// указывает правила генерации для поля, которое не задано в rules
    /// </summary>
    internal TOut FakeData<TFaker, TIn, TOut>(params string[] rules) where TIn : class where TFaker : Faker<TIn>, new()
    {
        // Rule set names are joined into the comma-separated string that Bogus Generate expects,
        // with "default" always added last. For example, ["a", "b"] becomes "a,b,default" and an
        // empty array becomes "default". A name that contains a comma is split into two names. A
        // null array passed explicitly makes Append throw.
        var fakerRules = string.Join(',', rules.Append("default"));
        // A new faker instance is created on every call through the new() constraint, so no faker
        // state or rule setup carries over between calls.
        var data = new TFaker().Generate(fakerRules);
        // Only one TIn object is generated and mapped. Any property of TOut that has no mapping
        // from TIn is handled however the mapper configuration decides.
        return _mapper.Map<TOut>(data);
    }
}
