/*
 * Query helpers for thumbnail photos. GetQuery gives an untracked query sorted by the options'
 * GroupSort, and ApplyFilter narrows it.
 */
using Microsoft.EntityFrameworkCore;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.extensions;

namespace ixraren.data.am.module.repositories.implements;

internal static class ThumbnailExtensions
{
    public static IQueryable<ThumbnailPhoto> ApplyFilter(this IQueryable<ThumbnailPhoto> query, ThumbnailFilterOptions filter)
    {
        // Generic column filters are applied first. Each Guid left empty then skips its condition,
        // so with only PhotoId set the rows are filtered by photo alone.
        query = query.WhereByColumn(filter.GroupFilter);

        if (filter.PersonId != Guid.Empty)
            query = query.Where(x => x.PersonId == filter.PersonId);

        if (filter.PhotoId != Guid.Empty)
            query = query.Where(x => x.PhotoId == filter.PhotoId);

        return query;
    }

    public static IQueryable<ThumbnailPhoto> GetQuery(this IQueryable<ThumbnailPhoto> query)
    {
        // A default options object supplies the sort used by plain Id lookups.
        return GetQuery(query, new ThumbnailFilterOptions());
    }

    public static IQueryable<ThumbnailPhoto> GetQuery(this IQueryable<ThumbnailPhoto> query,
        ThumbnailFilterOptions filter)
    {
        query = query.AsNoTracking();
        query = query.SortByColumn(filter.GroupSort);
        return query;
    }
}
