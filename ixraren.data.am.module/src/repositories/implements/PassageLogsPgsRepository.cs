/*
 * Handles storage of passage log entries. The static extensions narrow a query by the optional
 * filter fields and give it a sorted, untracked base. The readable repository chains those
 * extensions for lookup, listing and counting. The writeable repository checks the referenced
 * regions and person before inserting. PassageLogsRepository joins both halves over one shared
 * context.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.base_implements;
using ixraren.data.am.module.repositories.extensions;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ixraren.data.am.module.repositories.implements;

internal static class PassageLogQueries
{
    public static IQueryable<PassageLog> ApplyFilter(
        this IQueryable<PassageLog> query,
        PassageLogFilterOptions filter)
    {
        // The column-based group filter is applied first, and the typed optional filters below are
        // then added as further Where clauses.
        query = query.WhereByColumn(filter.GroupFilter);

        if (filter.PersonId.HasValue)
        {
            query = query.Where(x => x.PersonId == filter.PersonId!.Value);
        }

        if (filter.RegionId.HasValue)
        {
            // A region filter matches a log whose pass-in or pass-out region is that region, so
            // crossings in either direction are included.
            query = query.Where(x => x.RegionPassInId == filter.RegionId!.Value ||
                                     x.RegionPassOutId == filter.RegionId!.Value);
        }

        // An empty access point id is treated like null and adds no condition.
        if (!string.IsNullOrEmpty(filter.AccessPointId))
        {
            query = query.Where(x => x.AccessPointId == filter.AccessPointId);
        }

        // Both date bounds are inclusive. With FromDate and ToDate set to the same instant, only
        // logs stamped exactly at that instant remain.
        if (filter.FromDate.HasValue)
        {
            query = query.Where(x => x.PassageTime >= filter.FromDate!.Value);
        }

        if (filter.ToDate.HasValue)
        {
            query = query.Where(x => x.PassageTime <= filter.ToDate!.Value);
        }

        return query;
    }

    public static IQueryable<PassageLog> GetQuery(this IQueryable<PassageLog> query)
    {
        // A freshly constructed filter options object is passed, so callers with no filter get the
        // same untracked, column-sorted base query.
        return query.GetQuery(new());
    }

    public static IQueryable<PassageLog> GetQuery(
        this IQueryable<PassageLog> query,
        PassageLogFilterOptions filter)
    {
        // Entities read through this query are not tracked, so changes made to them are not saved
        // by the context.
        query = query
            .AsNoTracking();

        query = query.SortByColumn(filter.GroupSort);

        return query;
    }
}

internal class PassageLogsReadableRepository
    : ReadableRepository<PassageLogOutput, PassageLogFilterOptions, PassageLog>
{
    public PassageLogsReadableRepository(AmContext context, IMapper mapper)
        : base(context, mapper)
    {
    }

    protected override async ValueTask<PassageLog> Get(
        PassageLog model,
        CancellationToken token)
    {
        return await Set
            .GetQuery()
            .FirstOrDefaultAsync(x =>
                x.Id == model.Id,
                token);
    }

    protected override async ValueTask<IReadOnlyCollection<PassageLog>> Get(
        IReadOnlyCollection<PassageLog> models,
        CancellationToken token)
    {
        // The ids stay a lazy sequence, and the query provider expands Contains over them into a
        // set-membership condition.
        var ids = models.Select(x => x.Id);

        return await Set
            .GetQuery()
            .Where(x =>
                ids.Contains(x.Id))
            .ToListAsync(token);
    }

    protected override IQueryable<PassageLog> ListQueryable(
        ListFilter<PassageLogFilterOptions> filter,
        CancellationToken token)
    {
        return Set
            .GetQuery(filter.Filter)
            .ApplyFilter(filter.Filter);
    }

    protected override async ValueTask<int> Count(
        PassageLogFilterOptions filter,
        CancellationToken token)
    {
        // The sort from GetQuery is skipped because ordering does not change the count.
        return await Set
            .AsNoTracking()
            .ApplyFilter(filter)
            .CountAsync(token);
    }
}

internal class PassageLogsWriteableRepository :
    WriteableRepository<PassageLogOutput, PassageLog>
{
    /// <summary>
    /// This hides the base class's field. The constructor assigns it the same context instance that
    /// is passed to the base.
    /// </summary>
    private new AmContext context;
    private ILogger logger;

    public PassageLogsWriteableRepository(AmContext context, IMapper mapper, ILogger logger) : base(context, mapper)
    {
        this.context = context;
        this.logger = logger;
    }

    protected override async ValueTask Create(
        PassageLog model,
        CancellationToken token)
    {
        // A pass-in region id with no matching region row is logged and cleared. The log is kept
        // without that reference instead of being rejected.
        if(!await context.Regions
            .AsNoTracking()
            .AnyAsync(x => model.RegionPassInId == x.Id,
                      token))
        {
            this.logger.LogWarning("Driver sent not existed region pass in {RegionPassInId}", model.RegionPassInId);

            model.RegionPassInId = null;
        }

        // The pass-out region follows the same rule, independently of the pass-in result.
        if(!await context.Regions
            .AsNoTracking()
            .AnyAsync(x => model.RegionPassOutId == x.Id,
                      token))
        {
            this.logger.LogWarning("Driver sent not existed region pass out {RegionPassOutId}", model.RegionPassOutId);

            model.RegionPassOutId = null;
        }

        // The person is checked last and synchronously. When the person is missing, the method
        // returns without saving and without throwing, so the caller gets no signal that nothing
        // was stored.
        if (!context.People.Any(p => p.Id == model.PersonId))
        {
            this.logger.LogWarning("Driver sent not existed person. PersonId: {id}", model.PersonId);

            return;
        }

        // The insert uses the model as changed above, so any region ids found missing are already
        // null.
        await base.Create(model, token);
    }
}

internal class PassageLogsRepository
    : Repository<PassageLogOutput, PassageLogFilterOptions, PassageLog>,
    IPassageLogRepository
{
    /// <summary>
    /// Both halves share the same context and mapper, and only the writeable half receives the
    /// logger.
    /// </summary>
    public PassageLogsRepository(
        AmContext context,
        IMapper mapper,
        ILogger<PassageLogsRepository> logger)
        : base(new PassageLogsReadableRepository(context, mapper),
               new PassageLogsWriteableRepository(context, mapper, logger))
    {
    }
}
