/*
 * Numeric comparison kinds; UNDEFINED is 0, so it is the enum's default value.
 */
namespace ixraren.data.am.module.models;

public enum NumericComparator
{
    UNDEFINED,
    Equals,
    Less,
    More
}
