/*
 * Reads thumbnail photos for the repository base. Lookups and lists go through GetQuery, so rows
 * come back untracked and ordered by GroupSort. Counts skip sorting and use only ApplyFilter.
 */
using Microsoft.EntityFrameworkCore;
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using AutoMapper;
using ixraren.data.am.module.repositories.interfaces;
using Microsoft.Extensions.Logging;

namespace ixraren.data.am.module.repositories.implements;

internal class ThumbnailReadableRepository(AmContext context, IMapper mapper)
    : ReadableRepository<ThumbnailOutput, ThumbnailFilterOptions, ThumbnailPhoto>(context, mapper)
{
    /// <summary>
    /// Only Id is compared; no match gives null.
    /// </summary>
    protected override async ValueTask<ThumbnailPhoto?> Get(ThumbnailPhoto model, CancellationToken token)
    {
        return await Set.GetQuery()
            .FirstOrDefaultAsync(x => x.Id == model.Id, token);
    }

    protected override async ValueTask<IReadOnlyCollection<ThumbnailPhoto>> Get(IReadOnlyCollection<ThumbnailPhoto> models,
        CancellationToken token)
    {
        // The Ids become an SQL IN list, so an empty collection yields an empty result and
        // duplicate Ids return each row once.
        var ids = models.Select(x => x.Id);
        return await Set.GetQuery()
            .Where(x => ids.Contains(x.Id))
            .ToListAsync(token);
    }

    protected override IQueryable<ThumbnailPhoto> ListQueryable(ListFilter<ThumbnailFilterOptions> filter,
        CancellationToken token)
    {
        // The caller's options drive both the sort and the filter.
        return Set.GetQuery(filter.Filter).ApplyFilter(filter.Filter);
    }

    protected override async ValueTask<int> Count(ThumbnailFilterOptions filter, CancellationToken token)
    {
        return await Set.AsNoTracking().ApplyFilter(filter).CountAsync(token);
    }
}
