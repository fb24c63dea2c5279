/*
 * Maps domain models T to entity type TIn with AutoMapper and stages them on an EF Core context as
 * additions, removals or updates. SaveChanges is never called here, so changes stay pending until
 * the context is saved elsewhere. Each public batch method maps the whole array, runs an
 * overridable per-entity hook, then maps the same entities back to T for its result. Delete first
 * looks the entity up by primary key and loads its cascade graph, so dependents are tracked too.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.repositories.extensions;
using ixraren.data.am.module.repositories.interfaces;
using Microsoft.EntityFrameworkCore;
using AutoMapper;
using ixraren.data.am.module.models;

namespace ixraren.data.am.module.repositories;

internal abstract class WriteableRepository<T, TIn>: IWriteableRepository<T> where TIn:class, new()
{
    private AmContext context;
    private IMapper mapper;
    
    protected WriteableRepository(AmContext context, IMapper mapper)
    {
        this.context = context;
        this.mapper = mapper;
    }

    internal DbSet<TIn> Set => context.Set<TIn>();
    
    /// <summary>
    /// Invoked by the Create method for each model. Overrides can be used to initialize properties of the Model object.
    /// </summary>
    /// <param name="model">The model instance</param>
    /// <param name="token">Cancellation token</param>
    protected virtual ValueTask Create(TIn model, CancellationToken token)
    {
        // Attach also tracks reachable related entities (those with a set key as Unchanged, others
        // as Added); only the root is then forced to Added.
        context.Attach(model).State = EntityState.Added;
        return ValueTask.CompletedTask;
    }

    /// <summary>
    /// Invoked by the Delete method for each model.
    /// </summary>
    protected virtual ValueTask Delete(TIn model, CancellationToken token)
    {
        context.Remove(model);
        return ValueTask.CompletedTask;
    }

    /// <summary>
    /// Invoked by the Update method for each model.
    /// </summary>
    protected virtual ValueTask Update(TIn model, CancellationToken token)
    {
        context.ChangeTracker.TrackGraph(model, node =>
        {
            // A set key means an existing row to update, and an unset key means an insert, so new
            // children in the graph are added alongside.
            node.Entry.State = node.Entry.IsKeySet ? EntityState.Modified : EntityState.Added;

            if (node.Entry.State == EntityState.Modified)
            {
                foreach (var prop in node.Entry.Properties)
                {
                    // A foreign key is sent only when it holds a non-default value; for example,
                    // null or 0 for an int key leaves the stored relationship untouched.
                    if (prop.Metadata.IsForeignKey()) 
                        prop.IsModified = prop.CurrentValue != null && ! prop.CurrentValue.Equals(
                            prop.Metadata.ClrType.IsValueType ? Activator.CreateInstance(prop.Metadata.ClrType) : null);
                    // A column the database fills (created_at, updated_at) keeps its stored value
                    // when the model leaves it unset.
                    if (prop.Metadata.GetDefaultValueSql() != null && Equals(prop.CurrentValue, prop.Metadata.Sentinel))
                        prop.IsModified = false;
                }
            }
        });

        return ValueTask.CompletedTask;
    }

    #region IWriteableRepository implementation
    public virtual async ValueTask<Result<T[]>> Create(CancellationToken token, T[] models)
    {
        var innerModels = mapper.Map<TIn[]>(models);
        
        // Hooks are awaited one at a time in array order, since the context is shared.
        foreach (var innerModel in innerModels) { await Create(innerModel, token); }
        // The result is Success whenever no exception is thrown. Database-generated values are
        // absent because nothing has been saved yet.
        return new Result<T[]>
        {
            Success = ResultCode.Success,
            Value = mapper.Map<T[]>(innerModels)
        };
    }

    public virtual async ValueTask<Result<T[]>> Delete(CancellationToken token, params T[] models)
    {
        var innerModels = mapper.Map<TIn[]>(models);
        
        foreach (var innerModel in innerModels)
        {
            var persisted = await TrackCascades(innerModel, token);
            // The loaded entity is removed when found; otherwise the mapped model is removed as
            // given.
            await Delete(persisted, token);
        }
        // The result maps the caller's models, not the loaded entities.
        return new Result<T[]>
        {
            Success = ResultCode.Success,
            Value = mapper.Map<T[]>(innerModels)
        };
    }

    public virtual async ValueTask<Result<T[]>> Update(CancellationToken token, params T[] models)
    {
        var innerModels = mapper.Map<TIn[]>(models);

        foreach (var innerModel in innerModels) 
            await Update(innerModel, token);
        
        return new Result<T[]>
        {
            Success = ResultCode.Success,
            Value = mapper.Map<T[]>(innerModels)
        };
    }

    #endregion

    private async ValueTask<TIn> TrackCascades(TIn model, CancellationToken token)
    {
        // Key values are read by reflection; a shadow key property has no PropertyInfo and yields
        // null.
        var keyValues = context.Model.FindEntityType(typeof(TIn))
            ?.FindPrimaryKey()
            ?.Properties.Select(x => x.PropertyInfo?.GetValue(model)).ToArray();
        
        // A missing or partly null key, such as (3, null), skips the lookup.
        if (keyValues == null || Array.Exists(keyValues, x => x == null))
        {
            return model;
        }

        // FindAsync returns an already-tracked instance before querying the database.
        var entity = await Set.FindAsync(keyValues, token);

        if (entity == null)
        {
            return model;
        }

        await context.LoadCascadeGraph(entity, token);
        return entity;
    }
}
