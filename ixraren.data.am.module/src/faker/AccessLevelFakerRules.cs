/*
 * One rule name, in Type.Member form, for access level fake data.
 */
namespace ixraren.data.am.module.faker;

public static class AccessLevelFakerRules
{
    public const string ACCESS_POINTS = "AccessLevel.AccessPoints";
}
