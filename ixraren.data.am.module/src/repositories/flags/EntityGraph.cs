/*
 * Walks the object graph from the given roots through every EF Core navigation and skip
 * navigation, grouping each reached entity whose runtime type the filter accepts. Only values
 * already set on the objects are followed; nothing is loaded from the database.
 */
using ixraren.data.am.module.db;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;

namespace ixraren.data.am.module.repositories.flags;

internal static class EntityGraph
{
    public static IReadOnlyDictionary<Type, List<object>> Collect(
        AmContext context,
        IEnumerable<object> roots,
        Func<Type, bool> wanted
    )
    {
        var result = new Dictionary<Type, List<object>>();
        // Reference identity keeps each object once and stops cycles such as a child pointing back
        // to its parent.
        var visited = new HashSet<object>(ReferenceEqualityComparer.Instance);
        var stack = new Stack<object>();

        foreach (var root in roots)
        {
            if (root is not null && visited.Add(root))
            {
                stack.Push(root);
            }
        }

        while (stack.Count > 0)
        {
            var entity = stack.Pop();
            var type = entity.GetType();
            // An object whose runtime type is not in the model is dropped, and its navigations are
            // not followed.
            var entityType = context.Model.FindEntityType(type);

            if (entityType is null)
            {
                continue;
            }

            // Entities are grouped by exact runtime type, not by a base type.
            if (wanted(type))
            {
                if (!result.TryGetValue(type, out var group))
                {
                    group = [];
                    result[type] = group;
                }

                group.Add(entity);
            }

            foreach (var navigation in entityType.GetNavigations().Concat<INavigationBase>(entityType.GetSkipNavigations()))
            {
                // Navigations without a CLR property are skipped.
                var property = navigation.PropertyInfo;
                if (property is null)
                {
                    continue;
                }

                var value = property.GetValue(entity);
                if (value is null)
                {
                    continue;
                }

                // A collection's non-null elements are pushed; any other non-null value is treated
                // as a single entity.
                if (value is System.Collections.IEnumerable enumerable)
                {
                    foreach (var child in enumerable)
                    {
                        if (child is not null && visited.Add(child))
                        {
                            stack.Push(child);
                        }
                    }

                    continue;
                }

                if (visited.Add(value))
                {
                    stack.Push(value);
                }
            }
        }

        return result;
    }
}
