/*
 * Walks an entity's cascade-delete relationships breadth first, loading each unloaded
 * principal-side navigation so the dependent rows become tracked too.
 */
using System.Runtime.CompilerServices;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata;

namespace ixraren.data.am.module.repositories.extensions;

internal static class CascadeExtensions
{
    // Loads every cascade-delete navigation reachable from the given tracked
    // entity, so the whole dependent tree is tracked before it is deleted.
    internal static async ValueTask LoadCascadeGraph(this DbContext context, object entity, CancellationToken token)
    {
        // Compares by reference, so distinct entities that are Equal are both visited, and a cycle
        // back to a visited entity stops here.
        var visited = new HashSet<object>(ReferenceEqualityComparer.Instance);
        var queue = new Queue<object>();
        queue.Enqueue(entity);

        while (queue.Count > 0)
        {
            var current = queue.Dequeue();
            // An entity reached by two paths is enqueued twice; this skips the repeat.
            if (!visited.Add(current))
            {
                continue;
            }

            foreach (var navigation in context.Entry(current).Navigations)
            {
                if (!IsCascading(navigation.Metadata))
                {
                    continue;
                }

                if (!navigation.IsLoaded)
                {
                    await navigation.LoadAsync(token);
                }

                foreach (var next in Dependents(navigation))
                {
                    queue.Enqueue(next);
                }
            }
        }
    }

    /// <summary>
    /// True only for navigations held by the principal whose foreign key deletes with Cascade; skip
    /// navigations and references from a dependent to its principal return false.
    /// </summary>
    private static bool IsCascading(INavigationBase navigation)
        => navigation is INavigation { IsOnDependent: false } principal
        && principal.ForeignKey.DeleteBehavior == DeleteBehavior.Cascade;

    /// <summary>
    /// A collection yields its elements, a single reference yields itself, and null yields nothing.
    /// </summary>
    private static IEnumerable<object> Dependents(NavigationEntry navigation)
        => navigation.CurrentValue switch
        {
            IEnumerable<object> many => many,
            { } single => new[] { single },
            _ => [],
        };
}
