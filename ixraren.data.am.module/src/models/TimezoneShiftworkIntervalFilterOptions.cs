/*
 * Paging, sorting and filtering options for listing the items of one timezone.
 */
namespace ixraren.data.am.module.models;

public record struct TimezoneShiftworkIntervalFilterOptions(PageToken Token, Sorting GroupSort, Filter GroupFilter, Guid TimezoneId);
