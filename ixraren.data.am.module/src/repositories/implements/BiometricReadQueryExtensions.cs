/*
 * Builds the queries for reading biometrics. GetQuery switches off tracking, splits loading into
 * separate SQL queries, sorts, and then loads related data according to the flags in the filter's
 * Includes. ApplyFilter adds the column filter and an optional person match. The parameterless
 * GetQuery builds its Includes from BiometricFieldsInclude(true).
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.extensions;
using AutoMapper;
using LinqKit;
using Microsoft.EntityFrameworkCore;

namespace ixraren.data.am.module.repositories.implements;

internal static class BiometricReadQueryExtensions
{
    public static IQueryable<Biometric> ApplyFilter(this IQueryable<Biometric> query, BiometricFilterOptions filter)
    {
        query = query.WhereByColumn(filter.GroupFilter);
        // Guid.Empty means no person was chosen, so biometrics of all persons pass.
        if (filter.PersonId != Guid.Empty)
        {
            query = query.Where(x => x.PersonId == filter.PersonId);
        }
        
        return query;
    }
    
    public static IQueryable<Biometric> GetQuery(this IQueryable<Biometric> query)
    {
        var filter = new BiometricFilterOptions { Includes = new BiometricFieldsInclude(true) };
        return query.GetQuery(filter);
    }

    public static IQueryable<Biometric> GetQuery(this IQueryable<Biometric> query, BiometricFilterOptions filter)
    {
        // AsSplitQuery loads each included collection in its own SQL query instead of one wide
        // join, which matters with the nested collections below.
        query = query.AsNoTracking().AsSplitQuery();
        query = query.SortByColumn(filter.GroupSort);
        if (filter.Includes.IncludeAccessLevels)
        {
            var queryAccessLevels = query.Include(x => x.AccessLevels);
            query = queryAccessLevels;
        
            // Each flag takes effect only when the ones above it are set; for example,
            // IncludeTimezones with IncludeAccessPoints false loads no timezones, because
            // ThenInclude continues from the previous level.
            if (filter.Includes.IncludeAccessPoints)
            {
                var queryAccessPoints = queryAccessLevels.ThenInclude(x => x.AccessPoints);
                query = queryAccessPoints;

                if (filter.Includes.IncludeTimezones)
                {
                    var queryTimezone = queryAccessPoints
                        .ThenInclude(x => x.Timezone);
                    query = queryTimezone;

                    if (filter.Includes.IncludeTimezoneIntervals)
                    {
                        query = queryTimezone.ThenInclude(x => x.WeeklySchedule);
                    }
                }
            }
        
            // The person, its access levels and its department's access levels load only inside
            // the IncludeAccessLevels branch. Include(x => x.Person) is repeated so the second
            // ThenInclude chain starts again from the biometric.
            query = query
                .Include(x => x.Person)
                .ThenInclude(x => x.AccessLevels)
                .Include(x => x.Person)
                .ThenInclude(x => x.Department)
                .ThenInclude(x => x.AccessLevels);
        }
        
        return query;
    }
}
