using ixraren.data.am.module.models;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;

using Npgsql;

namespace ixraren.data.am.module.repositories.extensions;

internal static class TrackerExtensions
{
    /// <summary>
    /// Entries are copied to a list first, so later tracker changes don't affect this lazy
    /// iteration. Added yields (null, current), Deleted yields (original, null) and Modified yields
    /// (stored row, current): a Modified entry may be attached with the new values as its originals.
    /// </summary>
    internal static IEnumerable<Changes<object>> DetectChanges(this DbContext context)
    {
        var changes = context.ChangeTracker.Entries()
            .Where(
                e =>
                    e.State == EntityState.Added
                    || e.State == EntityState.Deleted
                    || e.State == EntityState.Modified
            ).ToList();

        foreach (var entry in changes)
        {
            switch (entry.State)
            {
                case EntityState.Added:
                    yield return new Changes<object>(
                        null,
                        entry.CurrentValues.ToObject()
                    );
                    break;
                case EntityState.Deleted:
                    yield return new Changes<object>(
                        entry.OriginalValues.ToObject(),
                        null
                    );
                    break;
                case EntityState.Modified:
                    yield return new Changes<object>(
                        entry.GetDatabaseValues()?.ToObject(),
                        entry.CurrentValues.ToObject()
                    );
                    break;
            }
        }
    }
}
