/*
 * Uppercase twin of SortDirection; ASC is 0, the default value.
 */
namespace ixraren.data.am.module.models;

public enum SortingDirection
{
    ASC,
    DESC
}
