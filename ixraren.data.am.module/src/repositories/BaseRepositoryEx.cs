/*
 * Fetches the entities whose Ids match the given items, refreshes each from the database, loads
 * all of its navigations and maps the results back to T.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace ixraren.data.am.module.repositories;

internal abstract class BaseRepositoryEx<T, TFilter, TIn>(ILogger logger, AmContext context, ITrackingRepository trackingRepository, IMapper autoMapper)
    : BaseRepository<T, TFilter, TIn>(logger, context, trackingRepository, autoMapper)
    where T : IId
    where TIn : class, IId, new()
{
    public override async ValueTask<Result<T[]>> Get(T[] ids, CancellationToken token)
    {
        // Only the Id of each input item is used for the lookup; any Id with no matching row is
        // simply absent from the result.
        var guids = ids.Select(x => x.Id).ToArray();

        //----------------------------------------------------------------------
        // Retrieve data
        var resultData = await Context.Set<TIn>()
            .Where(x => guids.Contains(x.Id))
            .ToListAsync(token);

        foreach (var x in resultData.Select(Context.Entry))
        {
            // Reloading replaces any values already tracked in the context with the current
            // database row.
            await x.ReloadAsync();

            // Each collection and reference is loaded with its own query, once per entity.
            foreach (var c in x.Collections)
            {
                await c.LoadAsync(token);
            }

            foreach (var r in x.References)
            {
                await r.LoadAsync(token);
            }
        }

        // Success is reported even when fewer rows than requested Ids were found.
        return new Result<T[]>
        {
            Success = ResultCode.Success,
            Value = AutoMapper.Map<T[]>(resultData)
        };
    }
}
