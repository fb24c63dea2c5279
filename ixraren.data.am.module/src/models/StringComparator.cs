/*
 * String match kinds; UNDEFINED is 0, the default when nothing is set.
 */
namespace ixraren.data.am.module.models;

public enum StringComparator
{
    UNDEFINED,
    Contains,
    Matches,
    StartsWith,
    EndsWith
}
