/*
 * Value type grouping include, paging, group sort and filter settings with three nullable ids.
 */
namespace ixraren.data.am.module.models;

public record struct RegionPersonLinkFilterOptions(
    PersonFieldsInclude Includes,
    PageToken Token,
    Sorting GroupSort,
    Filter GroupFilter,
    Guid? PersonId,
    Guid? RegionId,
    string? AccessPointId);
