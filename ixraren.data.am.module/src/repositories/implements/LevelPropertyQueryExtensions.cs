using System.Linq;
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using LinqKit;
using Microsoft.EntityFrameworkCore;

namespace ixraren.data.am.module.repositories.implements;

/// <summary>
/// These extensions mirror the identifier property ones, but work on level properties.
/// </summary>
internal static class LevelPropertyQueryExtensions
{
    public static IQueryable<LevelProperty> ApplyFilter(this IQueryable<LevelProperty> query,
        PropertyBindingFilterOutput filter)
    {
        // Only the entry's values, so Count counts what the list holds.
        return query.Where(x => x.EntryId == filter.EntryId);
    }

    public static IQueryable<LevelProperty> GetQuery(this IQueryable<LevelProperty> query)
    {
        // No entry condition; the lookups add their own key match.
        return query.AsNoTracking().Include(x => x.PropertySchema);
    }

    public static IQueryable<LevelProperty> GetQuery(this IQueryable<LevelProperty> query,
        PropertyBindingFilterOutput filter)
    {
        query = query.AsNoTracking();
        query = query.Include(x => x.PropertySchema);
        // Only properties of the requested entry are returned.
        query = query.Where(x => x.EntryId == filter.EntryId);
        return query;
    }
}
