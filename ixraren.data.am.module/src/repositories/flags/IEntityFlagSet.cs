/*
 * Reports the entity Type it handles and fills a read-only collection of entities through an
 * AmContext.
 */
using ixraren.data.am.module.db;

namespace ixraren.data.am.module.repositories.flags;

internal interface IEntityFlagSet
{
    public Type EntityType { get; }

    public ValueTask Fill(AmContext context, IReadOnlyCollection<object> entities, CancellationToken token);
}
