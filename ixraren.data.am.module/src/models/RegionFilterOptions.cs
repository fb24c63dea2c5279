
/*
 * Groups region field includes with paging, sorting and filter settings for region queries.
 */
namespace ixraren.data.am.module.models;

public readonly record struct RegionFilterOptions(RegionFieldsInclude Includes, PageToken Token, Sorting GroupSort, Filter GroupFilter);
