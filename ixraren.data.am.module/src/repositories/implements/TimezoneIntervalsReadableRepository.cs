/*
 * Reads timezone intervals for the repository base. Single and batch lookups use GetQuery with
 * default options, lists apply the caller's sort and then its filter, and counts apply only the
 * filter to an untracked set.
 */
using Microsoft.EntityFrameworkCore;
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using AutoMapper;
using ixraren.data.am.module.repositories.interfaces;
using Microsoft.Extensions.Logging;

namespace ixraren.data.am.module.repositories.implements;

internal class TimezoneIntervalsReadableRepository(AmContext context, IMapper mapper)
    : ReadableRepository<TimezoneIntervalOutput, TimezoneIntervalFilterOptions, TimezoneInterval>(context, mapper)
{
    /// <summary>
    /// Only Id is compared and other fields of the model are ignored; a missing row gives null.
    /// </summary>
    protected override async ValueTask<TimezoneInterval?> Get(TimezoneInterval model, CancellationToken token)
    {
        return await Set.GetQuery()
            .FirstOrDefaultAsync(x => x.Id == model.Id, token);
    }

    protected override async ValueTask<IReadOnlyCollection<TimezoneInterval>> Get(IReadOnlyCollection<TimezoneInterval> models,
        CancellationToken token)
    {
        // Contains becomes an SQL IN list, so an empty collection returns no rows and duplicate
        // Ids return each row once.
        var ids = models.Select(x => x.Id);
        return await Set.GetQuery()
            .Where(x => ids.Contains(x.Id))
            .ToListAsync(token);
    }

    protected override IQueryable<TimezoneInterval> ListQueryable(ListFilter<TimezoneIntervalFilterOptions> filter,
        CancellationToken token)
    {
        return Set.GetQuery(filter.Filter).ApplyFilter(filter.Filter);
    }

    protected override async ValueTask<int> Count(TimezoneIntervalFilterOptions filter, CancellationToken token)
    {
        // Counting does not depend on order, so GetQuery and its sort are skipped.
        return await Set.AsNoTracking().ApplyFilter(filter).CountAsync(token);
    }
}
