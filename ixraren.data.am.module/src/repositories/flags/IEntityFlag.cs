/*
 * Pairs an expression-tree test on an entity with a setter that writes a bool to it.
 */
using System.Linq.Expressions;

namespace ixraren.data.am.module.repositories.flags;

internal interface IEntityFlag<TEntity>
{
    public Expression<Func<TEntity, bool>> Predicate { get; }

    public void Apply(TEntity entity, bool value);
}
