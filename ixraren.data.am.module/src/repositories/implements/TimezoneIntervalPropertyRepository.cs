/*
 * Reads timezone interval properties without change tracking and always loads each row's
 * PropertySchema. File-scoped extensions build the base query and the entry condition. The
 * repository overrides the ReadableRepository hooks to fetch one row or a batch by the pair of
 * EntryId and PropertySchemaId, to build the list query for one entry, and to count that entry's
 * rows.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.extensions;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;
using Microsoft.EntityFrameworkCore;

namespace ixraren.data.am.module.repositories.implements;

/// <summary>
/// The file modifier keeps these extensions visible only in this file, so the identically named
/// ones for TimezoneProperty in another file do not clash.
/// </summary>
static file class TimezoneIntervalPropertyExtensions
{
    /// <summary>
    /// ListQueryable and Count both use this, so the list and its total filter on the same single
    /// entry.
    /// </summary>
    public static IQueryable<TimezoneIntervalProperty> ApplyFilter(this IQueryable<TimezoneIntervalProperty> query, PropertyBindingFilterOutput filter)
    {
        return query.Where(x => x.EntryId == filter.EntryId);
    }

    public static IQueryable<TimezoneIntervalProperty> GetQuery(this IQueryable<TimezoneIntervalProperty> query)
    {
        return query.AsNoTracking().Include(x => x.PropertySchema);
    }

    public static IQueryable<TimezoneIntervalProperty> GetQuery(this IQueryable<TimezoneIntervalProperty> query, PropertyBindingFilterOutput filter)
    {
        query = query.AsNoTracking();
        query = query.Include(x => x.PropertySchema);

        // The entry condition is always applied here; the parameterless overload has none.
        query = query.Where(x => x.EntryId == filter.EntryId);

        return query;
    }
}

internal class TimezoneIntervalPropertyRepository
    : ReadableRepository<
        EntryPropertyOutput,
        PropertyBindingFilterOutput,
        TimezoneIntervalProperty>, ITimezoneIntervalPropertyRepository
{
    public TimezoneIntervalPropertyRepository(
        AmContext context,
        IMapper mapper
    ) : base(context, mapper) { }

    /// <summary>
    /// Matches on both key parts and returns null when no row has that pair; the result is detached
    /// because GetQuery turns tracking off.
    /// </summary>
    protected override async ValueTask<TimezoneIntervalProperty?> Get(
        TimezoneIntervalProperty model,
        CancellationToken token
    )
    {
        return await Set
               .GetQuery()
               .FirstOrDefaultAsync(x => x.EntryId == model.EntryId
                                      && x.PropertySchemaId == model.PropertySchemaId,
                                    token);
    }

    protected override async ValueTask<IReadOnlyCollection<TimezoneIntervalProperty>> Get(
        IReadOnlyCollection<TimezoneIntervalProperty> models,
        CancellationToken token
    )
    {
        // Each model's two-part key becomes one string, and the query builds the same
        // concatenation for each row so Contains can compare them; an empty models collection
        // gives an empty array and therefore an empty result.
        var ids = models.Select(x => x.EntryId.ToString() + x.PropertySchemaId.ToString()).ToArray();
        var query = Set.GetQuery()
                       .Where(x => ids.Contains(x.EntryId.ToString() + x.PropertySchemaId.ToString()));
        return await query.ToListAsync(token);
    }

    protected override IQueryable<TimezoneIntervalProperty> ListQueryable(
        ListFilter<PropertyBindingFilterOutput> filter,
        CancellationToken token
    )
    {
        // Entry condition and schema include come from GetQuery; ApplyFilter repeats the entry
        // condition, which Count needs.
        return Set.GetQuery(filter.Filter)
                  .ApplyFilter(filter.Filter);
    }

    protected override async ValueTask<int> Count(
        PropertyBindingFilterOutput filter,
        CancellationToken token
    )
    {
        return await Set.AsNoTracking().ApplyFilter(filter).CountAsync(token);
    }
}
