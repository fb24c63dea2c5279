/*
 * Query helpers for timezone intervals. GetQuery returns an untracked query sorted by the options'
 * GroupSort, and ApplyFilter narrows it by generic column filters and TimezoneId.
 */
using Microsoft.EntityFrameworkCore;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.extensions;

namespace ixraren.data.am.module.repositories.implements;

internal static class TimezoneIntervalsExtensions
{
    public static IQueryable<TimezoneInterval> ApplyFilter(this IQueryable<TimezoneInterval> query, TimezoneIntervalFilterOptions filter)
    {
        query = query.WhereByColumn(filter.GroupFilter);

        // An empty TimezoneId means no timezone restriction, so intervals of every timezone pass.
        if (filter.TimezoneId != Guid.Empty)
            query = query.Where(x => x.TimezoneId == filter.TimezoneId);

        return query;
    }

    public static IQueryable<TimezoneInterval> GetQuery(this IQueryable<TimezoneInterval> query)
    {
        // Id lookups need no filter, only the default sort that these options supply.
        return GetQuery(query, new TimezoneIntervalFilterOptions());
    }

    public static IQueryable<TimezoneInterval> GetQuery(this IQueryable<TimezoneInterval> query,
        TimezoneIntervalFilterOptions filter)
    {
        query = query.AsNoTracking();
        query = query.SortByColumn(filter.GroupSort);
        return query;
    }
}
