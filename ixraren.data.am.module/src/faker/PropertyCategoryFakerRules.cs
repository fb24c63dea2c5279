/*
 * Seven rule names, each prefixed PropertyCategory and each naming the property schemas of one
 * owner kind. They cover every schema owner kind that IAmFaker fakes except identifiers, since
 * IAmFaker has eight schema methods.
 */
namespace ixraren.data.am.module.faker;

public static class PropertyCategoryFakerRules
{
    public const string DEPARTMENT_PROPERTY_SCHEMAS = "PropertyCategory.DepartmentPropertySchemas";
    public const string PERSON_PROPERTY_SCHEMAS = "PropertyCategory.PersonPropertySchemas";
    public const string TIMEZONE_PROPERTY_SCHEMAS = "PropertyCategory.TimezonePropertySchemas";

    public const string TIMEZONE_INTERVAL_PROPERTY_SCHEMAS =
        "PropertyCategory.TimezoneIntervalPropertySchemas";

    public const string TIMEZONE_SHIFTWORK_INTERVAL_PROPERTY_SCHEMAS =
        "PropertyCategory.TimezoneShiftworkIntervalPropertySchemas";

    public const string LEVEL_PROPERTY_SCHEMAS =
        "PropertyCategory.LevelPropertySchemas";

    public const string ACCESS_POINT_PROPERTY_SCHEMAS =
        "PropertyCategory.AccessPointPropertySchemas";
}
