/*
 * Base for repositories that translate between output structs T and EF entities TIn with
 * AutoMapper over a shared EmContext. Each write maps models to entities, saves, then reloads
 * every entity and loads its collection and reference navigations before mapping back, so results
 * show stored values and related data. A failed save is logged and returned as an InternalError
 * result with an empty array rather than thrown. Subclasses supply only StreamData.
 */
using ixraren.boilerplate.common.module;
using ixraren.data.em.module.db;
using ixraren.data.em.module.interfaces;
using ixraren.data.em.module.models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Linq;

namespace ixraren.data.em.module.repositories;

/// <summary>
/// Класс скелет для репозитория на основе AutoMapper.
/// </summary>
///
/// <typeparam name="T">Выходной тип.</typeparam>
/// <typeparam name="TFilter">Тип фильтра репозитория.</typeparam>
/// <typeparam name="TIn">Входной тип сущности EF.</typeparam>
internal abstract class BaseRepository<T, TFilter, TIn> : IRepository<T, TFilter>
    where T : struct
    where TFilter : struct
    where TIn : class
{
    protected readonly EmContext Context;

    protected readonly ILogger Logger;

    protected readonly IGrpcSession Session;

    protected readonly AutoMapper.IMapper AutoMapper;

    protected BaseRepository(ILogger logger, EmContext context, IGrpcSession session, AutoMapper.IMapper mapper)
    {
        Logger = logger;
        Context = context;
        AutoMapper = mapper;
        Session = session;
    }


    public abstract IAsyncEnumerable<ListResult<T[]>> StreamData(TFilter filter, CancellationToken token);


    /// <summary>
    /// The user login from the gRPC session, or an empty string when the session or its claims are
    /// null.
    /// </summary>
    protected string Login => Session?.UserClaims?.Login ?? "";


    /// <summary>
    /// Reads an entity's primary key values, tracked or not, in the key's property order, which is
    /// the form FindAsync expects; a composite key (A, B) gives [a, b].
    /// </summary>
    private object?[] KeyOf(TIn entity)
    {
        var entry = Context.Entry(entity);
        return entry.Metadata.FindPrimaryKey()!.Properties.Select(p => entry.Property(p.Name).CurrentValue).ToArray();
    }


    public virtual async ValueTask<ListResult<T[]>> Get(T[] models, CancellationToken token)
    {
        var entities = AutoMapper.Map<TIn[]>(models);
        var found = new List<TIn>(entities.Length);

        foreach (var mapped in entities)
        {
            // FindAsync returns the instance already tracked for the key, or loads it, so Reload
            // can overwrite its fields from the database; keys without a row are skipped.
            var entity = await Context.Set<TIn>().FindAsync(KeyOf(mapped), token);
            if (entity == null) continue;
            Context.Entry(entity).Reload();
            // Reload detaches an entity whose row no longer exists, so such rows are left out.
            // Count is the number found: three models with one missing key give Count 2.
            if (Context.Entry(entity).State == EntityState.Detached) continue;
            foreach (var collection in Context.Entry(entity).Collections) collection.Load();
            foreach (var reference in Context.Entry(entity).References) reference.Load();
            found.Add(entity);
        }

        var data = AutoMapper.Map<T[]>(found.ToArray());

        return new ListResult<T[]>
        {
            ResponseToken = new ResponseToken { Count = data.Length },
            Value = data
        };
    }


    public virtual async ValueTask<Result<T[]>> Create(CancellationToken token, params T[] models)
    {
        var entities = AutoMapper.Map<TIn[]>(models);

        await Context.Set<TIn>().AddRangeAsync(entities);
        try
        {
            await Context.SaveChangesAsync(token);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "");
            return new Result<T[]>(ResultCode.InternalError, [], ex.Message, "");
        }

        // Reloading after the save picks up values the database generated, such as keys or
        // defaults, and loading navigations lets the mapping back to T include related data.
        foreach (var entity in entities)
        {
            Context.Entry(entity).Reload();
            foreach (var collection in Context.Entry(entity).Collections) collection.Load();
            foreach (var reference in Context.Entry(entity).References) reference.Load();
        }

        var result = AutoMapper.Map<T[]>(entities);

        return new Result<T[]>(ResultCode.Success, result, "", "");
    }


    public virtual async ValueTask<Result<T[]>> Delete(CancellationToken token, params T[] models)
    {
        var entities = AutoMapper.Map<TIn[]>(models);
        // Each model is swapped for the tracked or database instance with the same key when there
        // is one; otherwise the mapped instance itself is removed by its key.
        for (var i = 0; i < entities.Length; i++)
            entities[i] = await Context.Set<TIn>().FindAsync(KeyOf(entities[i]), token) ?? entities[i];
        // The states before removal let a failed save put each entity back, for example Unchanged
        // rather than Deleted, so a later save on this scoped context does not retry the deletion.
        var states = entities.Select(e => Context.Entry(e).State).ToArray();

        Context.Set<TIn>().RemoveRange(entities);
        try
        {
            await Context.SaveChangesAsync(token);
        }
        catch (Exception ex)
        {
            for (var i = 0; i < entities.Length; i++) Context.Entry(entities[i]).State = states[i];
            Logger.LogError(ex, "");
            return new Result<T[]>(ResultCode.InternalError, [], ex.Message, "");
        }

        foreach (var entity in entities)
        {
            Context.Entry(entity).Reload();
            foreach (var collection in Context.Entry(entity).Collections) collection.Load();
            foreach (var reference in Context.Entry(entity).References) reference.Load();
        }

        var result = AutoMapper.Map<T[]>(entities);

        return new Result<T[]>(ResultCode.Success, result, "", "");
    }


    public virtual async ValueTask<Result<T[]>> Update(CancellationToken token, params T[] models)
    {
        // Clearing the tracker makes FindAsync query the database rather than return a stale
        // tracked copy, and keeps a second instance with the same key from being tracked.
        Context.ChangeTracker.Clear();
        var entities = new List<TIn>(models.Length);
        foreach (var model in models)
        {
            var entity = AutoMapper.Map<TIn>(model);
            
            // The lookup reads a property named Id through dynamic, so TIn needs a single Id key.
            // A missing row is inserted; otherwise the model is mapped onto the tracked entity, so
            // change detection marks the properties that differ.
            var existing = await Context.Set<TIn>().FindAsync(new object[] { ((dynamic)entity).Id }, token);

            if (existing == null)
            {
                Context.Add(entity);
                entities.Add(entity);
            }
            else
            {
                
                AutoMapper.Map(model, existing);
                entities.Add(existing);
            }
        }

        try
        {
            await Context.SaveChangesAsync(token);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "");
            return new Result<T[]>(ResultCode.InternalError, [], ex.Message, "");
        }

        foreach (var entity in entities)
        {
            Context.Entry(entity).Reload();
            foreach (var collection in Context.Entry(entity).Collections) collection.Load();
            foreach (var reference in Context.Entry(entity).References) reference.Load();
        }

        var result = AutoMapper.Map<T[]>(entities.ToArray());
        return new Result<T[]>(ResultCode.Success, result, "", "");
    }
}
