/*
 * Provides reads and writes for timezone shiftwork intervals by pairing two repositories. The
 * readable one defines lookups by Id, listing and counting, and the writeable one adds nothing to
 * its base. Both receive the same context and mapper, and the combined repository exposes them
 * through one interface.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.base_implements;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;
using Microsoft.EntityFrameworkCore;

namespace ixraren.data.am.module.repositories.implements;

internal class TimezoneShiftworkIntervalsReadableRepository(AmContext context, IMapper mapper)
    : ReadableRepository<TimezoneShiftworkIntervalOutput, TimezoneShiftworkIntervalFilterOptions, TimezoneShiftworkInterval>(context, mapper)
{
    protected override async ValueTask<TimezoneShiftworkInterval?> Get(TimezoneShiftworkInterval model, CancellationToken token)
    {
        return await Set
            .GetQuery()
            .FirstOrDefaultAsync(x => x.Id == model.Id, token);
    }

    protected override async ValueTask<IReadOnlyCollection<TimezoneShiftworkInterval>> Get(IReadOnlyCollection<TimezoneShiftworkInterval> models, CancellationToken token)
    {
        // The ids sequence stays lazy and is read only when ToListAsync translates the query. Rows
        // whose Id is not in it are dropped, so an empty models collection yields an empty list.
        var ids = models.Select(x => x.Id);

        return await Set
            .GetQuery()
            .Where(x => ids.Contains(x.Id))
            .ToListAsync(token);
    }

    protected override IQueryable<TimezoneShiftworkInterval> ListQueryable(ListFilter<TimezoneShiftworkIntervalFilterOptions> filter, CancellationToken token)
    {
        return Set
            .GetQuery(filter.Filter)
            .ApplyFilter(filter.Filter);
    }

    protected override async ValueTask<int> Count(TimezoneShiftworkIntervalFilterOptions filter, CancellationToken token)
    {
        // Counting builds on the untracked set with ApplyFilter only, so it does not go through
        // GetQuery as the lookups and listing do.
        return await Set
            .AsNoTracking()
            .ApplyFilter(filter)
            .CountAsync(token);
    }
}

internal class TimezoneShiftworkIntervalsWriteableRepository(AmContext context, IMapper mapper)
    : WriteableRepository<TimezoneShiftworkIntervalOutput, TimezoneShiftworkInterval>(context, mapper);

internal class TimezoneShiftworkIntervalsRepository(AmContext context, IMapper mapper)
    : Repository<TimezoneShiftworkIntervalOutput, TimezoneShiftworkIntervalFilterOptions, TimezoneShiftworkInterval>(
        new TimezoneShiftworkIntervalsReadableRepository(context, mapper), new TimezoneShiftworkIntervalsWriteableRepository(context, mapper)),
        ITimezoneShiftworkIntervalRepository
{

}
