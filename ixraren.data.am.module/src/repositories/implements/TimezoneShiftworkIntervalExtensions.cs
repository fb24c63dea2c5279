/*
 * Query helpers for timezone shiftwork intervals that keep sorting and filtering apart. GetQuery
 * only turns tracking off and sorts by the filter's GroupSort, while ApplyFilter adds the
 * GroupFilter condition and an optional timezone condition. A query needs both calls to be both
 * sorted and filtered.
 */
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.extensions;
using Microsoft.EntityFrameworkCore;

namespace ixraren.data.am.module.repositories.implements;

internal static class TimezoneShiftworkIntervalExtensions
{
    public static IQueryable<TimezoneShiftworkInterval> ApplyFilter(
        this IQueryable<TimezoneShiftworkInterval> query,
        TimezoneShiftworkIntervalFilterOptions filter
    )
    {
        query = query.WhereByColumn(filter.GroupFilter);
        // Guid.Empty means no timezone was chosen, so rows of every timezone stay in.
        if (filter.TimezoneId != Guid.Empty)
            query = query.Where(x => x.TimezoneId == filter.TimezoneId);

        return query;
    }

    public static IQueryable<TimezoneShiftworkInterval> GetQuery(this IQueryable<TimezoneShiftworkInterval> query)
    {
        // With default options, the sort is whatever GroupSort a new options object holds.
        TimezoneShiftworkIntervalFilterOptions filter = new();
        return query.GetQuery(filter);
    }

    public static IQueryable<TimezoneShiftworkInterval> GetQuery(
        this IQueryable<TimezoneShiftworkInterval> query,
        TimezoneShiftworkIntervalFilterOptions filter
    )
    {
        // No filter condition is applied here, even though the filter is passed in; only its
        // GroupSort is used.
        query = query.AsNoTracking();
        query = query.SortByColumn(filter.GroupSort);

        return query;
    }
}
