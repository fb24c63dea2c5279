/*
 * Computes one entity type's flags in the database and copies the true ones onto loaded entities.
 * The key is compiled for in-memory lookups and kept as an expression for the query. Fill projects
 * each matching row into an EntityFlagRow and applies flags[i] where Values[i] is true.
 */
using System.Linq.Expressions;

using ixraren.data.am.module.db;

using LinqKit;

using Microsoft.EntityFrameworkCore;

using Npgsql;

namespace ixraren.data.am.module.repositories.flags;

internal sealed partial class EntityFlagSet<TEntity> : IEntityFlagSet
    where TEntity : class
{
    private readonly Expression<Func<TEntity, Guid>> key;
    private readonly Func<TEntity, Guid> keySelector;
    private readonly IEntityFlag<TEntity>[] flags;
    private readonly Expression<Func<TEntity, EntityFlagRow>> selector;

    public EntityFlagSet(
        Expression<Func<TEntity, Guid>> key,
        IEnumerable<IEntityFlag<TEntity>> flags
    )
    {
        this.key = key;
        this.flags = flags.ToArray();
        keySelector = key.Compile();
        selector = BuildSelector(key, this.flags);
    }

    public Type EntityType => typeof(TEntity);

    public async ValueTask Fill(
        AmContext context,
        IReadOnlyCollection<object> entities,
        CancellationToken token
    )
    {
        // Entities of other types are ignored; if none remain, no query runs.
        var typed = entities
            .OfType<TEntity>()
            .ToArray();

        if (typed.Length == 0)
        {
            return;
        }

        var keys = typed
            .Select(keySelector)
            .ToArray();

        // AsExpandable lets LinqKit inline the key expression behind key.Invoke, so the provider
        // can translate the Contains filter.
        var rows = await context.Set<TEntity>()
            .AsNoTracking()
            .AsExpandable()
            .Where(x => keys.Contains(key.Invoke(x)))
            .Select(selector)
            .ToListAsync(token);

        // ToDictionary throws if two rows share an Id.
        var map = rows.ToDictionary(x => x.Id, x => x.Values);

        foreach (var entity in typed)
        {
            if (!map.TryGetValue(keySelector(entity), out var values))
            {
                continue;
            }

            for (var i = 0; i < flags.Length; i++)
            {
                // Only true results are applied; a false leaves the entity's property as it was,
                // and entities with no row were skipped above.
                if (!values[i])
                {
                    continue;
                }

                flags[i].Apply(entity, true);
            }
        }
    }

    /// <summary>
    /// Produces x =&gt; new[] { p0(x), p1(x), ... } with one element per flag in array order, so
    /// element i is the result of flags[i].Predicate.
    /// </summary>
    private static Expression<Func<TEntity, bool[]>> BuildValues(
        IEntityFlag<TEntity>[] flags
    )
    {
        var parameter = Expression.Parameter(typeof(TEntity), "x");

        var values = flags
            .Select(x => (Expression)Expression.Invoke(x.Predicate, parameter))
            .ToArray();

        return Expression.Lambda<Func<TEntity, bool[]>>(
            Expression.NewArrayInit(typeof(bool), values),
            parameter
        );
    }
}
