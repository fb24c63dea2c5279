using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.extensions;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;
using LinqKit;
using Microsoft.EntityFrameworkCore;

namespace ixraren.data.am.module.repositories.implements;

/// <summary>
/// The filter extensions for identifier properties. The base filter is empty, and the selection by
/// entry happens in GetQuery.
/// </summary>
internal static class IdentifierPropertyQueryExtensions
{
    /// <summary>
    /// Narrows to the entry's values, so a count built on this covers one entry.
    /// </summary>
    public static IQueryable<IdentifierProperty> ApplyFilter(this IQueryable<IdentifierProperty> query,
        PropertyBindingFilterOutput filter)
    {
        return query.Where(x => x.EntryId == filter.EntryId);
    }

    /// <summary>
    /// Without a filter no entry condition is applied, so lookups match on their own keys.
    /// </summary>
    public static IQueryable<IdentifierProperty> GetQuery(this IQueryable<IdentifierProperty> query)
    {
        return query.AsNoTracking().Include(x => x.PropertySchema);
    }

    public static IQueryable<IdentifierProperty> GetQuery(this IQueryable<IdentifierProperty> query,
        PropertyBindingFilterOutput filter)
    {
        // The results are read-only and untracked, with the schema loaded for mapping.
        query = query.AsNoTracking();
        query = query.Include(x => x.PropertySchema);
        query = query.Where(x => x.EntryId == filter.EntryId);
        return query;
    }
}

/// <summary>
/// Each property is keyed by the pair of entry id and property schema id.
/// </summary>
internal class IdentifierPropertyRepository : ReadableRepository<EntryPropertyOutput, PropertyBindingFilterOutput, IdentifierProperty>,
    IIdentifierPropertyRepository
{
    public IdentifierPropertyRepository(AmContext context, IMapper mapper) : base(context, mapper)
    {
    }

    /// <summary>
    /// The lookup goes through GetQuery without a filter, so only the key match applies.
    /// </summary>
    protected override async ValueTask<IdentifierProperty> Get(IdentifierProperty model, CancellationToken token)
    {
        return await Set.GetQuery()
            .FirstOrDefaultAsync(x => x.EntryId == model.EntryId && x.PropertySchemaId == model.PropertySchemaId,
                token);
    }

    protected override async ValueTask<IReadOnlyCollection<IdentifierProperty>> Get(IReadOnlyCollection<IdentifierProperty> models,
        CancellationToken token)
    {
        // The pairs are matched as the joined text of both ids, a Contains call the Npgsql provider
        // can translate.
        var ids = models.Select(x => x.EntryId.ToString() + x.PropertySchemaId.ToString()).ToArray();
        return await Set.GetQuery().Where(x => ids.Contains(x.EntryId.ToString() + x.PropertySchemaId.ToString()))
            .ToListAsync(token);
    }

    protected override IQueryable<IdentifierProperty> ListQueryable(ListFilter<PropertyBindingFilterOutput> filter,
        CancellationToken token)
    {
        return Set.GetQuery(filter.Filter).ApplyFilter(filter.Filter);
    }

    protected override async ValueTask<int> Count(PropertyBindingFilterOutput filter, CancellationToken token)
    {
        return await Set.AsNoTracking().ApplyFilter(filter).CountAsync(token);
    }
}
