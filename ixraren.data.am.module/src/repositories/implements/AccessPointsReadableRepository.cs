/*
 * Reads access points without tracking, each with its Timezone and that timezone's WeeklySchedule,
 * for the ReadableRepository base. GetQuery applies sorting and includes, and ApplyFilter applies
 * the column filter. Listing chains both, while counting uses ApplyFilter alone. Single and batch
 * lookups use GetQuery with default filter options and match on Id.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.extensions;
using AutoMapper;
using LinqKit;
using Microsoft.EntityFrameworkCore;

namespace ixraren.data.am.module.repositories.implements;

internal static class AccessPointReadQueryExtensions
{
    public static IQueryable<AccessPoint> ApplyFilter(this IQueryable<AccessPoint> query, AccessPointFilterOptions filter)
    {
        query = query.WhereByColumn(filter.GroupFilter);
        return query;
    }
    
    /// <summary>
    /// A fresh AccessPointFilterOptions supplies its default GroupSort, so lookups get that sort
    /// and the same includes as listing.
    /// </summary>
    public static IQueryable<AccessPoint> GetQuery(this IQueryable<AccessPoint> query)
    {
        var filter = new AccessPointFilterOptions();
        return query.GetQuery(filter);
    }

    public static IQueryable<AccessPoint> GetQuery(this IQueryable<AccessPoint> query, AccessPointFilterOptions filter)
    {
        query = query.AsNoTracking();
        // Sorting sits here rather than in ApplyFilter, so Count, which uses ApplyFilter alone,
        // does no ordering.
        query = query.SortByColumn(filter.GroupSort);
        query = query
            .Include(x => x.Timezone)
            .ThenInclude(x => x.WeeklySchedule);
        return query;
    }
}

internal class AccessPointsReadableRepository(AmContext context, IMapper mapper) 
    : ReadableRepository<AccessPointOutput, AccessPointFilterOptions, AccessPoint>(context, mapper)
{
    protected override async ValueTask<AccessPoint?> Get(AccessPoint model, CancellationToken token)
    {
        return await Set.GetQuery()
            .FirstOrDefaultAsync(x => x.Id == model.Id, token);
    }

    protected override async ValueTask<IReadOnlyCollection<AccessPoint>> Get(IReadOnlyCollection<AccessPoint> models, CancellationToken token)
    {
        // An empty models collection leaves ids empty, so no row matches and an empty list comes
        // back.
        var ids = models.Select(x => x.Id);

        return await Set.GetQuery()
            .Where(x => ids.Contains(x.Id))
            .ToListAsync(token);
    }

    protected override IQueryable<AccessPoint> ListQueryable(ListFilter<AccessPointFilterOptions> filter, CancellationToken token)
    {
        return Set.GetQuery(filter.Filter)
            .ApplyFilter(filter.Filter);
    }
    
    protected override async ValueTask<int> Count(AccessPointFilterOptions filter, CancellationToken token)
    {
        // Count leaves out the includes and sorting, which do not change the number of rows.
        return await Set.AsNoTracking()
            .ApplyFilter(filter)
            .CountAsync(token);
    }
}
