/*
 * Builds read-only AccessLevel queries. ApplyFilter narrows by the filter's column conditions.
 * GetQuery sorts and loads the related data that the filter's include flags select.
 */
using System.Linq;
using System.Linq.Expressions;
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.extensions;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;

namespace ixraren.data.am.module.repositories.implements;

internal static class LevelQueryExtensions
{
    public static IQueryable<AccessLevel> ApplyFilter(this IQueryable<AccessLevel> query, LevelFilterOptions filter)
    {
        query = query.WhereByColumn(filter.GroupFilter);
        return query;
    }
    
    public static IQueryable<AccessLevel> GetQuery(this IQueryable<AccessLevel> query)
    {
        // Includes is built with true, and the flags this sets decide which related data the
        // filtered overload loads.
        var filter = new LevelFilterOptions {Includes = new(true)};
        return query.GetQuery(filter);
    }
    
    public static IQueryable<AccessLevel> GetQuery(this IQueryable<AccessLevel> query, LevelFilterOptions filter)
    {
        // Results are not tracked, so changes made to them are not picked up by the context.
        query = query.AsNoTracking();
        
        query = query.SortByColumn(filter.GroupSort);

        // Also loads each access point's timezone and that timezone's weekly schedule.
        if (filter.Includes.IncludeAccessPoints)
            query = query.Include(x => x.AccessPoints)
                .ThenInclude(x => x.Timezone)
                .ThenInclude(x => x.WeeklySchedule);
        if (filter.Includes.IncludeExtendedParams)
            query = query.Include(x => x.ExtendedParams).ThenInclude(x => x.PropertySchema);
        
        return query;
    }
}
