/*
 * Provides shared EF Core persistence for repositories whose public type T is mapped by AutoMapper
 * to an entity type TIn held in AmContext. Get, Create, Delete and Update read or write entities,
 * and Get, Create and Update also load each collection and reference navigation so the mapped
 * result carries related rows. Create, Delete and Update first clear the change tracker and gather
 * the changes reported by DetectChanges before saving. They push those changes to the tracking
 * repository only after SaveChangesAsync returns. Listing and fetching by id arrays are left to
 * subclasses.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;
using ixraren.data.am.module.repositories.extensions;
using Microsoft.EntityFrameworkCore;
using AutoMapper;
using Microsoft.Extensions.Logging;
using Npgsql;
using System.Linq.Expressions;

namespace ixraren.data.am.module.repositories;

/// <summary>
/// TIn needs a parameterless constructor because Update builds a fresh instance for each incoming
/// id.
/// </summary>
internal abstract class BaseRepository<T, TFilter, TIn>(ILogger logger, AmContext context, ITrackingRepository trackingRepository,
    IMapper autoMapper)
    : IRepository<T, TFilter>
    where TIn : class, new() 
{
    /// <summary>
    /// Subclasses query through the same context, and Create, Delete and Update clear its tracker,
    /// so entities tracked before those calls become detached.
    /// </summary>
    protected readonly AmContext Context = context;

    public abstract ValueTask<ListResult<T[]>> List(TFilter filter, CancellationToken token);

    /// <summary>
    /// The filter's own options decide the page; the ListFilter token is not read.
    /// </summary>
    public ValueTask<ListResult<T[]>> List(ListFilter<TFilter> filter, CancellationToken token) => List(filter.Filter, token);

    /// <summary>
    /// As with List, only the inner filter is forwarded.
    /// </summary>
    public IAsyncEnumerable<ListResult<T[]>> StreamData(ListFilter<TFilter> filter, CancellationToken token) => StreamData(filter.Filter, token);
    public abstract ValueTask<Result<T[]>> Get(T[] ids, CancellationToken token);

    protected ILogger Logger { get; } = logger;

    protected IMapper AutoMapper { get; } = autoMapper;

    protected ITrackingRepository Tracking { get; } = trackingRepository;

    /// <summary>
    /// The key is read through dynamic, so T must expose an Id property at run time or the binder
    /// throws. FindAsync returns an already tracked instance if there is one, otherwise it queries,
    /// and it yields null when no row matches.
    /// </summary>
    protected async ValueTask<TIn?> GetModel(T id, CancellationToken token)
    {
        Logger.LogDebug("Get {Name}", typeof(T).Name);
        dynamic idCondition = id;
        return await Context.FindAsync<TIn>(idCondition.Id);
    }

    public virtual async ValueTask<Result<T>> Get(T id, CancellationToken token)
    {
        var data = await GetModel(id, token);

        if (data is null)
        {
            return new Result<T>()
            {
                Success = ResultCode.NotFound
            };
        }

        // Each navigation is loaded with its own query, but the navigations of those related
        // entities are not loaded in turn.
        var entry = Context.Entry(data);

        foreach (var collection in entry.Collections)
        {
            await collection.LoadAsync(token);
        }
        foreach (var reference in entry.References)
        {
            await reference.LoadAsync(token);
        }


        return new Result<T>()
        {
            Success = ResultCode.Success,
            Value = AutoMapper.Map<T>(entry.Entity)
        };
    }

    public virtual async ValueTask<Result<T[]>> Create(CancellationToken token, params T[] data)
    {
        this.Logger.LogDebug("Created {Name}", typeof(T).Name);
        // Clearing first keeps instances left tracked by earlier calls on the shared context from
        // colliding with the new ones.
        Context.ChangeTracker.Clear();
        var internalModels = this.AutoMapper.Map<TIn[]>(data);
        
        if (internalModels is null)
        {
            return new Result<T[]>()
            {
                Success = ResultCode.InternalError
            };
        }


        Context.AttachRange(internalModels);
        // AddRange after AttachRange leaves every new entity in the Added state, so the save
        // inserts all of them.
        Context.AddRange(internalModels);

        // The changes are captured before SaveChangesAsync, because saving marks the saved entries
        // unchanged.
        List<Changes<object>> changes = [];
        changes.AddRange(Context.DetectChanges());
        var chs = changes.ToArray();
            
        await Context.SaveChangesAsync(token);
        await this.Tracking.Push(chs);
        
        // With two inserted entities that each have one collection, two collection loads run here
        // before mapping.
        foreach (var collection in internalModels.SelectMany(x => Context.Entry(x).Collections))
        {
            await collection.LoadAsync(token);
        }
        foreach (var reference in  internalModels.SelectMany(x => Context.Entry(x).References))
        {
            await reference.LoadAsync(token);
        }
        var created = this.AutoMapper.Map<T[]>(internalModels);
        // The loaded rows are let go, so that a repository sharing this context can attach its own
        // instances of them (a department updated after its level links are created).
        Context.ChangeTracker.Clear();
        return new Result<T[]>()
        {
            Success = ResultCode.Success,
            Value = created,
        };
    }

    public virtual async ValueTask<Result<T[]>> Delete(CancellationToken token, params T[] models)
    {
        Logger.LogDebug("Delete {Name}", typeof(T).Name);

        Context.ChangeTracker.Clear();
        var toDelete = AutoMapper.Map<TIn[]>(models);

        List<TIn> removedEntities = new(toDelete.Length);
        foreach (var entity in toDelete)
        {
            var attached = Context.Attach(entity);
            // Reload queries the row, and if it no longer exists EF Core detaches the entry, which
            // is how a missing id is detected. One missing id returns NotFound before any save, so
            // nothing in the batch is deleted.
            attached.Reload();
            if (attached.State == EntityState.Detached)
            {
                return new Result<T[]>()
                {
                    Success = ResultCode.NotFound
                };
            }
            var rem = Context.Remove(entity);
            // The returned instance is the one passed in, now holding the reloaded values, so the
            // result mirrors the stored rows.
            removedEntities.Add(rem.Entity);

        }

        List<Changes<object>> changes = [];
        changes.AddRange(Context.DetectChanges());
        var chs = changes.ToArray();
        await Context.SaveChangesAsync(token);
        await Tracking.Push(chs);
        return new Result<T[]>()
        {
            Success = ResultCode.Success,
            Value = AutoMapper.Map<T[]>(removedEntities)
        };
    }

    public virtual async ValueTask<Result<T[]>> Update(CancellationToken token, params T[] models)
    {
        Logger.LogDebug("Update {Name}", typeof(T).Name);
        Context.ChangeTracker.Clear();
        IEnumerable<TIn> internalModels = Array.Empty<TIn>();
        foreach (var model in models)
        {
            // Only the Id is set before the reload, so the stored values and navigations arrive
            // before the incoming model is mapped over them.
            var internalModel = new TIn();
            ((dynamic)internalModel).Id = ((dynamic)model).Id;
            var data = Context.Entry(internalModel);
            await data.ReloadAsync(token);   
            foreach (var collection in data.Collections)
            {
                await collection.LoadAsync(token);

            }
            foreach (var reference in data.References)
            {
                await reference.LoadAsync(token);
            }

            // The lookup takes the first model with a matching Id. If two models share id 5, the
            // values of the first are applied to both entities.
            var source = models.FirstOrDefault(x => ((dynamic)x).Id == ((dynamic)internalModel).Id);
            AutoMapper.Map(source, internalModel);
            
            Context.Attach(internalModel);
            internalModels = internalModels.Append(internalModel);
        }

        List<Changes<object>> changes = [];
        changes.AddRange(Context.DetectChanges());
        var chs = changes.ToArray();

        try
        {    
            await Context.SaveChangesAsync(token);
            await Tracking.Push(chs);
        }
        catch (DbUpdateException ex) when (ex.InnerException is PostgresException pgex)
        {
            return new Result<T[]>()
            {
                Success = ResultCode.Duplicate,
                ErrorMessage = pgex.Message
            };
        }
        catch (Exception ex) when (ex is DbUpdateException)
        {
            return new Result<T[]>()
            {
                Success = ResultCode.InternalError,
                ErrorMessage = ex.Message
            };
        }
        
        return new Result<T[]>()
        {
            Success = ResultCode.Success,
            Value = AutoMapper.Map<T[]>(internalModels),
            ErrorMessage = "",
            Message = ""
        };
    }
        
    /// <summary>
    /// Returns a faulted ValueTask instead of throwing, so the NotSupportedException surfaces when
    /// the caller awaits it.
    /// </summary>
    public virtual ValueTask<Result<T[]>> Upsert(CancellationToken token, params T[] models)
    {
        return ValueTask.FromException<Result<T[]>>(new NotSupportedException());
    }
        
    /// <summary>
    /// Completes without yielding an item, so the default stream is empty, and the await is what
    /// makes this an async iterator.
    /// </summary>
    public virtual async IAsyncEnumerable<ListResult<T[]>> StreamData(TFilter filter, [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken token)
    {
        await Task.Yield();
        yield break;
    }
        
}
