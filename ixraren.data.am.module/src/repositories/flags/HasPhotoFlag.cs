/*
 * Flags a Person whose Photo is not null; the predicate runs in the query, and Apply sets
 * HasPhoto.
 */
using System.Linq.Expressions;

using ixraren.data.am.module.models;

namespace ixraren.data.am.module.repositories.flags;

internal sealed class HasPhotoFlag : IEntityFlag<Person>
{
    public Expression<Func<Person, bool>> Predicate => x => x.Photo != null;

    public void Apply(Person entity, bool value)
        => entity.HasPhoto = value;
}
