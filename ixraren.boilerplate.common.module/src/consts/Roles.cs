/*
 * Two role names kept as string constants for shared use.
 */
namespace ixraren.boilerplate.common.module.consts;

public static class Roles
{
    public const string Reader = "Reader";
    public const string Writer = "Writer";
}
