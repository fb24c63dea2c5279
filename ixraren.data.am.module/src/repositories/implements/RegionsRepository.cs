/*
 * Reads and writes regions through one repository whose read and write halves share one AmContext
 * and mapper. Every read starts from the same no-tracking base query, sorted by the options' group
 * sort. The list and the count keep only regions that pass the group column filter, while single
 * and batch lookups match on Id alone.
 */
namespace ixraren.data.am.module.repositories.implements
{
    using ixraren.data.am.module.db;
    using ixraren.data.am.module.models;
    using ixraren.data.am.module.repositories.extensions;
    using ixraren.data.am.module.repositories.interfaces;

    using AutoMapper;

    using Microsoft.EntityFrameworkCore;

    using System.Linq;

    #region


    #endregion

    /// <summary>
    ///    Регионы (только для чтения)
    /// </summary>
    internal class RegionsReadableRepository(AmContext context, IMapper mapper)
        : ReadableRepository<RegionOutput, RegionFilterOptions, Region>(context, mapper)
    {
        /// <inheritdoc />
        protected override async ValueTask<Region> Get(Region model, CancellationToken token)
        {
            // The query returns null when no region has this Id, and the region that comes back is
            // untracked.
            return await Set.GetQuery()
                            .FirstOrDefaultAsync(x => x.Id == model.Id, token);
        }

        /// <inheritdoc />
        protected override async ValueTask<IReadOnlyCollection<Region>> Get(
            IReadOnlyCollection<Region> models,
            CancellationToken token)
        {
            // The Ids stay deferred until EF Core translates Contains into an IN list, and empty
            // input gives an empty list.
            var ids = models.Select(x => x.Id);

            return await Set.GetQuery()
                            .Where(x => ids.Contains(x.Id))
                            .ToListAsync(token);
        }

        /// <inheritdoc />
        protected override IQueryable<Region> ListQueryable(ListFilter<RegionFilterOptions> filter, CancellationToken token)
        {
            // The group sort from the options is applied first, and then the group filter narrows
            // the rows.
            return Set.GetQuery(filter.Filter)
                      .ApplyFilter(filter.Filter);
        }

        /// <inheritdoc />
        protected override async ValueTask<int> Count(RegionFilterOptions filter, CancellationToken token)
        {
            // The count leaves out the sort, which does not change the total, but keeps the list's
            // group filter so the two agree.
            return await Set.AsNoTracking()
                            .ApplyFilter(filter)
                            .CountAsync(cancellationToken: token);
        }
    }

    /// <summary>
    ///    Регионы (только для записи)
    /// </summary>
    internal class RegionsWriteableRepository(AmContext context, IMapper mapper)
        : WriteableRepository<RegionOutput, Region>(context, mapper)
    {
    }

    /// <summary>
    ///    Регионы
    /// </summary>
    internal class RegionsRepository(AmContext context, IMapper mapper)
        : Repository<RegionOutput, RegionFilterOptions, Region>(
            new RegionsReadableRepository(context, mapper),
            new RegionsWriteableRepository(context, mapper)), IRegionRepository
    {
    }
}
