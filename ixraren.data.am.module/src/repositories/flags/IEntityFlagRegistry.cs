/*
 * Takes entities of any type and an AmContext, and fills them asynchronously.
 */
using ixraren.data.am.module.db;

namespace ixraren.data.am.module.repositories.flags;

internal interface IEntityFlagRegistry
{
    ValueTask Fill(AmContext context, IEnumerable<object> entities, CancellationToken token);
}
