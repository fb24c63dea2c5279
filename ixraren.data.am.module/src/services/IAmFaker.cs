/*
 * Produces one fake output model per call for each entity kind, from access levels and people to
 * passage logs and biometrics. Every method takes a params array of rule strings, so it can be
 * called with no rules at all, and returns the matching Output type. Property schemas get one
 * method per owner kind, and all of them return PropertySchemaOutput.
 */
using ixraren.data.am.module.models;

namespace ixraren.data.am.module.services;

public interface IAmFaker
{
    LevelOutput FakeAccessLevel(params string[] rules);

    AccessPointOutput FakeAccessPoint(params string[] rules);

    DepartmentOutput FakeDepartment(params string[] rules);

    /// <summary>
    /// Returns its own DepartmentNoLinksOutput type rather than DepartmentOutput.
    /// </summary>
    DepartmentNoLinksOutput FakeDepartmentNoLinks(params string[] rules);

    IdentifierOutput FakeIdentifier(params string[] rules);

    PersonOutput FakePerson(params string[] rules);

    PhotoOutput FakePhoto(params string[] rules);

    PinCodeOutput FakePinCode(params string[] rules);

    PropertyCategoryOutput FakePropertyCategory(params string[] rules);

    /// <summary>
    /// The eight schema methods share a return type, so the owner kind is known only from the
    /// method that was called.
    /// </summary>
    PropertySchemaOutput FakeDepartmentPropertySchema(params string[] rules);

    PropertySchemaOutput FakePersonPropertySchema(params string[] rules);

    PropertySchemaOutput FakeIdentifierPropertySchema(params string[] rules);

    PropertySchemaOutput FakeTimezonePropertySchema(params string[] rules);

    PropertySchemaOutput FakeTimezoneIntervalPropertySchema(params string[] rules);

    PropertySchemaOutput FakeTimezoneShiftworkIntervalPropertySchema(params string[] rules);

    PropertySchemaOutput FakeLevelPropertySchema(params string[] rules);

    PropertySchemaOutput FakeAccessPointPropertySchema(params string[] rules);

    /// <summary>
    /// Returns EntryPropertyOutput, not a per-owner property type.
    /// </summary>
    EntryPropertyOutput FakeProperty(params string[] rules);

    RegionOutput FakeRegion(params string[] rules);

    ThumbnailOutput FakeThumbnail(params string[] rules);

    TimezoneOutput FakeTimezone(params string[] rules);

    TimezoneIntervalOutput FakeTimezoneInterval(params string[] rules);

    TimezoneShiftworkIntervalOutput FakeTimezoneShiftworkInterval(params string[] rules);

    VehicleOutput FakeVehicle(params string[] rules);

    RegionPersonLinkOutput FakeRegionPersonLink(params string[] rules);

    PassageLogOutput FakePassageLog(params string[] rules);

    BiometricOutput FakeBiometric(params string[] rules);
}
