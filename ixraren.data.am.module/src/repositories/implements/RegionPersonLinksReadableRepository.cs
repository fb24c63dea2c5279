/*
 * Reads region-person links for the repository base: single and batch lookups by Id, filtered
 * lists and counts. Lookups start from GetQuery with no options, lists pass the caller's options
 * to GetQuery and then ApplyFilter, and counts apply only ApplyFilter to an untracked set.
 */
using Microsoft.EntityFrameworkCore;
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using AutoMapper;
using ixraren.data.am.module.repositories.interfaces;
using Microsoft.Extensions.Logging;

namespace ixraren.data.am.module.repositories.implements;

internal class RegionPersonLinksReadableRepository(AmContext context, IMapper mapper)
    : ReadableRepository<RegionPersonLinkOutput, RegionPersonLinkFilterOptions, RegionPersonLink>(context, mapper)
{
    /// <summary>
    /// Only Id is compared and the model's other fields are ignored; no matching row gives null.
    /// </summary>
    protected override async ValueTask<RegionPersonLink?> Get(RegionPersonLink model, CancellationToken token)
    {
        return await Set.GetQuery()
            .FirstOrDefaultAsync(x => x.Id == model.Id, token);
    }

    protected override async ValueTask<IReadOnlyCollection<RegionPersonLink>> Get(IReadOnlyCollection<RegionPersonLink> models,
        CancellationToken token)
    {
        // EF turns Contains into an SQL IN list, so an empty input returns an empty list and
        // duplicate Ids still return each row once.
        var ids = models.Select(x => x.Id);
        return await Set.GetQuery()
            .Where(x => ids.Contains(x.Id))
            .ToListAsync(token);
    }

    protected override IQueryable<RegionPersonLink> ListQueryable(ListFilter<RegionPersonLinkFilterOptions> filter,
        CancellationToken token)
    {
        return Set.GetQuery(filter.Filter).ApplyFilter(filter.Filter);
    }

    /// <summary>
    /// Counting needs no ordering, so GetQuery is skipped and only the filter conditions are
    /// applied.
    /// </summary>
    protected override async ValueTask<int> Count(RegionPersonLinkFilterOptions filter, CancellationToken token)
    {
        return await Set.AsNoTracking().ApplyFilter(filter).CountAsync(token);
    }
}
