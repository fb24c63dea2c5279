/*
 * Gives read access to timezone properties through no-tracking queries that load PropertySchema.
 * Its ReadableRepository overrides look up rows by EntryId and PropertySchemaId, either singly or
 * as a batch, and build a list and a count for one entry. The file-scoped extensions supply the
 * base query and the entry condition.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.extensions;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;
using Microsoft.EntityFrameworkCore;

namespace ixraren.data.am.module.repositories.implements;

/// <summary>
/// The file modifier scopes these to this file, which lets the same names repeat in the other
/// property repositories.
/// </summary>
static file class TimezonePropertyExtensions
{
    public static IQueryable<TimezoneProperty> ApplyFilter(this IQueryable<TimezoneProperty> query, PropertyBindingFilterOutput filter)
    {
        return query.Where(x => x.EntryId == filter.EntryId);
    }

    public static IQueryable<TimezoneProperty> GetQuery(this IQueryable<TimezoneProperty> query)
    {
        return query.AsNoTracking().Include(x => x.PropertySchema);
    }

    public static IQueryable<TimezoneProperty> GetQuery(this IQueryable<TimezoneProperty> query, PropertyBindingFilterOutput filter)
    {
        query = query.AsNoTracking();
        query = query.Include(x => x.PropertySchema);

        // Always restricts to one entry; the parameterless overload has no entry condition.
        query = query.Where(x => x.EntryId == filter.EntryId);

        return query;
    }
}

internal class TimezonePropertyRepository
    : ReadableRepository<
        EntryPropertyOutput,
        PropertyBindingFilterOutput,
        TimezoneProperty>, ITimezonePropertyRepository
{
    public TimezonePropertyRepository(
        AmContext context,
        IMapper mapper
    ) : base(context, mapper) { }

    /// <summary>
    /// FirstOrDefaultAsync gives null when the pair is absent; no ordering is applied, so if
    /// several rows share the pair, which one comes back is up to the database.
    /// </summary>
    protected override async ValueTask<TimezoneProperty?> Get(
        TimezoneProperty model,
        CancellationToken token
    )
    {
        return await Set
               .GetQuery()
               .FirstOrDefaultAsync(x => x.EntryId == model.EntryId
                                      && x.PropertySchemaId == model.PropertySchemaId,
                                    token);
    }

    protected override async ValueTask<IReadOnlyCollection<TimezoneProperty>> Get(
        IReadOnlyCollection<TimezoneProperty> models,
        CancellationToken token
    )
    {
        // For example, a model whose EntryId prints as A and whose PropertySchemaId prints as B
        // yields the key AB, and a row matches when its own two ids concatenate to a key in this
        // array.
        var ids = models.Select(x => x.EntryId.ToString() + x.PropertySchemaId.ToString()).ToArray();
        var query = Set.GetQuery()
                       .Where(x => ids.Contains(x.EntryId.ToString() + x.PropertySchemaId.ToString()));
        return await query.ToListAsync(token);
    }

    protected override IQueryable<TimezoneProperty> ListQueryable(
        ListFilter<PropertyBindingFilterOutput> filter,
        CancellationToken token
    )
    {
        // GetQuery supplies the entry condition and include; ApplyFilter repeats the entry
        // condition, which Count needs.
        return Set.GetQuery(filter.Filter)
                  .ApplyFilter(filter.Filter);
    }

    /// <summary>
    /// Receives only the filter and not the ListFilter wrapper, so the total depends on EntryId
    /// alone.
    /// </summary>
    protected override async ValueTask<int> Count(
        PropertyBindingFilterOutput filter,
        CancellationToken token
    )
    {
        // Built from the bare set with ApplyFilter only, so no include.
        return await Set.AsNoTracking().ApplyFilter(filter).CountAsync(token);
    }
}
