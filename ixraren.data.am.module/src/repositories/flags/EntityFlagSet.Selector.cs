using System.Linq.Expressions;

namespace ixraren.data.am.module.repositories.flags;

internal sealed partial class EntityFlagSet<TEntity>
{
    /// <summary>
    /// Builds x =&gt; new EntityFlagRow { Id = key(x), Values = new[] { p0(x), ... } }. The invoked
    /// lambdas are inlined by AsExpandable, so the whole row is computed by the database.
    /// </summary>
    private static Expression<Func<TEntity, EntityFlagRow>> BuildSelector(
        Expression<Func<TEntity, Guid>> key,
        IEntityFlag<TEntity>[] flags
    )
    {
        var parameter = Expression.Parameter(typeof(TEntity), "x");

        var body = Expression.MemberInit(
            Expression.New(typeof(EntityFlagRow)),
            Expression.Bind(typeof(EntityFlagRow).GetProperty(nameof(EntityFlagRow.Id))!,
                Expression.Invoke(key, parameter)),
            Expression.Bind(typeof(EntityFlagRow).GetProperty(nameof(EntityFlagRow.Values))!,
                Expression.Invoke(BuildValues(flags), parameter))
        );

        return Expression.Lambda<Func<TEntity, EntityFlagRow>>(body, parameter);
    }
}
