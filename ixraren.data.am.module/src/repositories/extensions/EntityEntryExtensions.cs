/*
 * Copies values from an IPropertyValues model onto a tracked entity. It first refreshes the entity
 * from the database. It then sets each non-key scalar that the model supplies and recurses into
 * loaded references whose model value is itself an IPropertyValues. Values the model leaves out
 * keep their stored database values.
 */
using ixraren.data.am.module.repositories.interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.Extensions.Logging;

namespace ixraren.data.am.module.repositories.extensions;

internal static class EntityEntryExtensions
{
    public static void ChangeValues(this EntityEntry entry, IPropertyValues model, ILogger logger)
    {
        const string SOURCE = nameof(ChangeValues);

        // Reload refreshes the entity from the database and discards unsaved edits, so properties
        // left out of the model end up at their stored values.
        entry.Reload();
        var pkeys = entry.Metadata.FindPrimaryKey()
            ?.Properties.Select(p => p.Name)
            .ToList();

        // If the entity has no primary key, the list is empty and no property is skipped.
        pkeys ??= [];

        foreach (var property in entry.CurrentValues.Properties)
        {
            // Key columns are never overwritten, so the model cannot change which row the entry
            // refers to.
            if (pkeys.Contains(property.Name))
            {
                continue;
            }

            // Lazy update
            if (!model.Properties.TryGetValue(property.Name, out var value) || value is null)
            {
                if (logger.IsEnabled(LogLevel.Trace))
                {
                    logger.LogWarning("[{0}] The value will not be changed due to it is not provided. PropertyName: {1}",
                        SOURCE, property.Name
                    );
                }

                continue;
            }

            entry.Property(property.Name).CurrentValue = value;
        }

        // A reference is matched by the short name of its target entity type, not by the
        // navigation name.
        foreach (var entryRef in entry.References)
        {
            // References whose target is not loaded are skipped.
            if (entryRef.TargetEntry is null)
            {
                continue;
            }

            var name = entryRef.TargetEntry.Metadata.ShortName();
            if (!model.Properties.TryGetValue(name, out var value))
            {
                if (logger.IsEnabled(LogLevel.Trace))
                {
                    logger.LogWarning("[{0}] The value will not be changed due to it is not provided. PropertyName: {1}",
                        SOURCE, name
                    );
                }

                continue;
            }

            if (value is not IPropertyValues props)
            {
                if (logger.IsEnabled(LogLevel.Trace))
                {
                    logger.LogWarning("[{0}] Can't change values of the refenrece. The reference field is not {1}. PropertyName: {2}",
                        SOURCE, nameof(IPropertyValues), name
                    );
                }

                continue;
            }

            // The recursion also reloads the referenced entry before changing its values.
            ChangeValues(entryRef.TargetEntry, props, logger);
        }
    }
}
