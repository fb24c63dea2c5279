/*
 * Query helpers for timezones. GetQuery builds an untracked, sorted query and adds the related
 * data the options ask for. ApplyFilter applies only the generic column filters.
 */
using Microsoft.EntityFrameworkCore;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.extensions;

namespace ixraren.data.am.module.repositories.implements;

internal static class TimezonesExtensions
{
    public static IQueryable<Timezone> ApplyFilter(this IQueryable<Timezone> query, TimezoneFilterOptions filter)
    {
        query = query.WhereByColumn(filter.GroupFilter);
        return query;
    }

    public static IQueryable<Timezone> GetQuery(this IQueryable<Timezone> query)
    {
        // Plain lookups pass true to TimezoneFieldsInclude, so reads by Id request the includes
        // that this flag turns on instead of the defaults.
        var filter = new TimezoneFilterOptions()
        {
            Includes = new TimezoneFieldsInclude(true)
        };
        return GetQuery(query, filter);
    }

    public static IQueryable<Timezone> GetQuery(this IQueryable<Timezone> query,
        TimezoneFilterOptions filter)
    {
        query = query.AsNoTracking();
        query = query.SortByColumn(filter.GroupSort);

        // Each flag loads one navigation: the interval flag loads WeeklySchedule, the shiftwork
        // flag loads ShiftSchedule, and the extended flag loads ExtendedParams.
        if (filter.Includes.IncludeTimezoneIntervals)
            query = query.Include(x => x.WeeklySchedule);
        
        if (filter.Includes.IncludeTimezoneShiftworkIntervals)
            query = query.Include(x => x.ShiftSchedule);
        
        if (filter.Includes.IncludeExtendedParams)
            query = query.Include(x => x.ExtendedParams);

        return query;
    }
}
