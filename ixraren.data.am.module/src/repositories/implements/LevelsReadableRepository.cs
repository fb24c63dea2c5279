/*
 * Reads access levels as LevelOutput through the readable base, building each query from the level
 * query extensions. Single and batch lookups use the parameterless GetQuery, which turns on every
 * include, while listing takes sorting, includes and the group condition from the caller's filter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.extensions;
using AutoMapper;
using LinqKit;
using Microsoft.EntityFrameworkCore;

namespace ixraren.data.am.module.repositories.implements;

internal class LevelsReadableRepository : ReadableRepository<LevelOutput, LevelFilterOptions, AccessLevel>
{
    public LevelsReadableRepository(AmContext context, IMapper mapper) : base(context, mapper)
    {
    }

    /// <summary>
    /// Matches on Id alone, so FirstOrDefaultAsync yields null when no level has that id.
    /// </summary>
    protected override async ValueTask<AccessLevel> Get(AccessLevel model, CancellationToken token)
    {
        return await Set.GetQuery()
            .FirstOrDefaultAsync(x => x.Id == model.Id, token);
    }

    protected override async ValueTask<IReadOnlyCollection<AccessLevel>> Get(IReadOnlyCollection<AccessLevel> models,
        CancellationToken token)
    {
        // An empty input gives an empty IN list and so no rows.
        var ids = models.Select(x => x.Id);

        return await Set.GetQuery().Where(x => ids.Contains(x.Id)).ToListAsync(token);
    }

    /// <summary>
    /// GetQuery adds sorting and includes, then ApplyFilter adds the group condition, the same row
    /// filter Count uses.
    /// </summary>
    protected override IQueryable<AccessLevel> ListQueryable(ListFilter<LevelFilterOptions> filter,
        CancellationToken token)
    {
        return Set.GetQuery(filter.Filter).ApplyFilter(filter.Filter);
    }

    protected override async ValueTask<int> Count(LevelFilterOptions filter, CancellationToken token)
    {
        // No includes or sorting are needed to count, so only the filter is applied.
        return await Set.AsNoTracking().ApplyFilter(filter).CountAsync(token);
    }
}
