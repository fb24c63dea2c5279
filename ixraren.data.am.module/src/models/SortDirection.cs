/*
 * Same two orders as SortingDirection in Pascal case; Asc is 0, the default.
 */
namespace ixraren.data.am.module.models;

public enum SortDirection
{
    Asc,
    Desc
}
