/*
 * One rule name, in Type.Member form, for identifier fake data.
 */
namespace ixraren.data.am.module.faker;

public static class IdentifierFakerRules
{
    public const string ACCESS_LEVELS = "Identifier.AccessLevels";
}
