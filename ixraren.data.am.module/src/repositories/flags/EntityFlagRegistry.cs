/*
 * Routes entities to the flag set registered for their type. It gathers every wanted entity
 * reachable from the given ones, then fills each type's group in turn.
 */
using ixraren.data.am.module.db;

using Microsoft.EntityFrameworkCore;

using Npgsql;

namespace ixraren.data.am.module.repositories.flags;

internal sealed class EntityFlagRegistry(IEnumerable<IEntityFlagSet> flagSets)
    : IEntityFlagRegistry
{
    /// <summary>
    /// ToDictionary throws when two sets share an entity type.
    /// </summary>
    private readonly Dictionary<Type, IEntityFlagSet> sets = flagSets
        .ToDictionary(x => x.EntityType);

    public async ValueTask Fill(
        AmContext context,
        IEnumerable<object> entities,
        CancellationToken token
    )
    {
        if (sets.Count == 0)
        {
            return;
        }

        var graph = EntityGraph.Collect(context, entities, sets.ContainsKey);

        foreach (var (type, group) in graph)
        {
            await sets[type].Fill(context, group, token);
        }
    }
}
