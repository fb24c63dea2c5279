/*
 * Reads timezones for the repository base. Single and batch lookups call GetQuery without options,
 * lists take sort and includes from the caller's options, and counts use only ApplyFilter and load
 * no related data.
 */
using Microsoft.EntityFrameworkCore;
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using AutoMapper;
using ixraren.data.am.module.repositories.interfaces;
using Microsoft.Extensions.Logging;

namespace ixraren.data.am.module.repositories.implements;

internal class TimezonesReadableRepository(AmContext context, IMapper mapper)
    : ReadableRepository<TimezoneOutput, TimezoneFilterOptions, Timezone>(context, mapper)
{
    /// <summary>
    /// The row is matched by Id only; null is returned when it is absent.
    /// </summary>
    protected override async ValueTask<Timezone?> Get(Timezone model, CancellationToken token)
    {
        return await Set.GetQuery()
            .FirstOrDefaultAsync(x => x.Id == model.Id, token);
    }

    protected override async ValueTask<IReadOnlyCollection<Timezone>> Get(IReadOnlyCollection<Timezone> models,
        CancellationToken token)
    {
        // The Ids become an IN list, so duplicates return one row each and an empty collection
        // returns none.
        var ids = models.Select(x => x.Id);
        return await Set.GetQuery()
            .Where(x => ids.Contains(x.Id))
            .ToListAsync(token);
    }

    protected override IQueryable<Timezone> ListQueryable(ListFilter<TimezoneFilterOptions> filter,
        CancellationToken token)
    {
        return Set.GetQuery(filter.Filter).ApplyFilter(filter.Filter);
    }

    protected override async ValueTask<int> Count(TimezoneFilterOptions filter, CancellationToken token)
    {
        return await Set.AsNoTracking().ApplyFilter(filter).CountAsync(token);
    }
}
