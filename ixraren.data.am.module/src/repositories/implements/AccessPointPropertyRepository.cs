/*
 * Reads an entry's access point property values without tracking, each loaded with its
 * PropertySchema. The extension class builds the queries. The unfiltered GetQuery serves single
 * and batch lookups, which match on EntryId together with PropertySchemaId. The filtered path
 * narrows to one EntryId for the ReadableRepository base's listing and counting.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.extensions;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;
using Microsoft.EntityFrameworkCore;

namespace ixraren.data.am.module.repositories.implements;

internal static class AccessPointPropertyQueryExtensions
{
    /// <summary>
    /// Narrows to the entry's values, so Count counts what the list holds.
    /// </summary>
    public static IQueryable<AccessPointProperty> ApplyFilter(this IQueryable<AccessPointProperty> query, PropertyBindingFilterOutput filter)
    {
        return query.Where(x => x.EntryId == filter.EntryId);
    }
    
    /// <summary>
    /// No entry condition is applied here, so single and batch lookups match on their own keys.
    /// </summary>
    public static IQueryable<AccessPointProperty> GetQuery(this IQueryable<AccessPointProperty> query)
    {
        return query.AsNoTracking().Include(x => x.PropertySchema);
    }

    /// <summary>
    /// Combines the unfiltered query's no-tracking and schema include with the entry condition, so
    /// listing needs no separate Include.
    /// </summary>
    public static IQueryable<AccessPointProperty> GetQuery(this IQueryable<AccessPointProperty> query, PropertyBindingFilterOutput filter)
    {
        query = query.AsNoTracking();
        query = query.Include(x => x.PropertySchema);
        query = query.Where(x => x.EntryId == filter.EntryId);
        return query;
    }
}

internal class AccessPointPropertyRepository(AmContext context, IMapper mapper)
    : ReadableRepository<EntryPropertyOutput, PropertyBindingFilterOutput, AccessPointProperty>(
        context, mapper), IAccessPointPropertyRepository
{
    /// <summary>
    /// Looks up one row by the pair EntryId and PropertySchemaId; FirstOrDefaultAsync yields null
    /// when no row has that pair.
    /// </summary>
    protected override async ValueTask<AccessPointProperty?> Get(AccessPointProperty model, CancellationToken token)
    {
        return await Set.GetQuery()
            .FirstOrDefaultAsync(x => x.EntryId == model.EntryId && x.PropertySchemaId == model.PropertySchemaId, token);
    }

    protected override async ValueTask<IReadOnlyCollection<AccessPointProperty>> Get(IReadOnlyCollection<AccessPointProperty> models, CancellationToken token)
    {
        // Keys are compared as the joined text of EntryId and PropertySchemaId, which the database
        // can match.
        var ids = models.Select(x => x.EntryId.ToString() + x.PropertySchemaId.ToString()).ToArray();

        // An empty models collection gives an empty ids array, so no row matches and an empty list
        // comes back.
        return await Set.GetQuery()
            .Where(x => ids.Contains(x.EntryId.ToString() + x.PropertySchemaId.ToString()))
            .ToListAsync(token);
    }

    protected override IQueryable<AccessPointProperty> ListQueryable(ListFilter<PropertyBindingFilterOutput> filter, CancellationToken token)
    {
        // GetQuery(filter) already narrows to EntryId and ApplyFilter adds the same equality, so
        // the rows listed are exactly those Count counts.
        return Set.GetQuery(filter.Filter).ApplyFilter(filter.Filter);
    }

    protected override async ValueTask<int> Count(PropertyBindingFilterOutput filter, CancellationToken token)
    {
        // Counting skips the PropertySchema include, since related rows do not change the number
        // counted.
        return await Set.AsNoTracking().ApplyFilter(filter).CountAsync(token);
    }
}
