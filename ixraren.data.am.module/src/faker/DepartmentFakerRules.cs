/*
 * Three rule names for department fake data: people, access levels and extended parameters.
 */
namespace ixraren.data.am.module.faker;

public static class DepartmentFakerRules
{
    public const string PEOPLE = "Department.People";
    public const string ACCESS_LEVELS = "Department.AccessLevels";
    public const string EXTENDED_PARAMS = "Department.ExtendedParams";
}
