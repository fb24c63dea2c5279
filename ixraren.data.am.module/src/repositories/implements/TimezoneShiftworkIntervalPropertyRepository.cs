/*
 * Reads timezone shiftwork interval property rows through the generic readable repository base,
 * where each row is identified by the pair of EntryId and PropertySchemaId. The static extensions
 * build the shared query: untracked, with the PropertySchema navigation loaded, and optionally
 * narrowed to one entry. Single and batch lookups match on both key parts. Listing narrows to the
 * filter's entry, and counting applies the entry condition alone without loading schemas.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.base_implements;
using ixraren.data.am.module.repositories.interfaces;
using ixraren.data.am.module.repositories.extensions;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;

namespace ixraren.data.am.module.repositories.implements;

internal static class TimezoneShiftworkIntervalPropertyQueryExtensions
{
    /// <summary>
    /// Passes the entry's rows only, as GetQuery does.
    /// </summary>
    public static IQueryable<TimezoneShiftworkIntervalProperty> ApplyFilter(
        this IQueryable<TimezoneShiftworkIntervalProperty> query, PropertyBindingFilterOutput filter)
    {
        return query.Where(x => x.EntryId == filter.EntryId);
    }

    /// <summary>
    /// No entry condition is applied here; the lookups add their own key match.
    /// </summary>
    public static IQueryable<TimezoneShiftworkIntervalProperty> GetQuery(this IQueryable<TimezoneShiftworkIntervalProperty> query)
    {
        return query.AsNoTracking().Include(x => x.PropertySchema);
    }

    /// <summary>
    /// Builds the listing query: untracked, with PropertySchema loaded, and narrowed to
    /// filter.EntryId, so applying ApplyFilter afterwards leaves the same rows.
    /// </summary>
    public static IQueryable<TimezoneShiftworkIntervalProperty> GetQuery(this IQueryable<TimezoneShiftworkIntervalProperty> query,
        PropertyBindingFilterOutput filter)
    {
        query = query.AsNoTracking().Include(x => x.PropertySchema);
        query = query.Where(x => x.EntryId == filter.EntryId);

        return query;
    }
}

internal class TimezoneShiftworkIntervalPropertyRepository(AmContext context, IMapper mapper)
    : ReadableRepository<EntryPropertyOutput, PropertyBindingFilterOutput, TimezoneShiftworkIntervalProperty>(context, mapper),
        ITimezoneShiftworkIntervalPropertyRepository
{
    protected override async ValueTask<TimezoneShiftworkIntervalProperty?> Get(TimezoneShiftworkIntervalProperty model, CancellationToken token)
    {
        // Returns null when no row has both the model's EntryId and PropertySchemaId, because
        // neither part alone identifies a row.
        return await Set
            .GetQuery()
            .FirstOrDefaultAsync(x => x.EntryId == model.EntryId && x.PropertySchemaId == model.PropertySchemaId, token);
    }

    protected override async ValueTask<IReadOnlyCollection<TimezoneShiftworkIntervalProperty>> Get(IReadOnlyCollection<TimezoneShiftworkIntervalProperty> models,
        CancellationToken token)
    {
        // Each key pair is joined into one string so that a single Contains can test both parts at
        // once. The query below builds the same string from each row, so EntryId A and
        // PropertySchemaId B give "AB" on both sides.
        var ids = models.Select(x => x.EntryId.ToString() + x.PropertySchemaId.ToString()).ToArray();

        return await Set
            .GetQuery()
            .Where(x => ids.Contains(x.EntryId.ToString() + x.PropertySchemaId.ToString()))
            .ToListAsync(token);
    }

    protected override IQueryable<TimezoneShiftworkIntervalProperty> ListQueryable(ListFilter<PropertyBindingFilterOutput> filter, CancellationToken token)
    {
        return Set
            .GetQuery(filter.Filter)
            .ApplyFilter(filter.Filter);
    }

    protected override async ValueTask<int> Count(PropertyBindingFilterOutput filter, CancellationToken token)
    {
        return await Set
            .AsNoTracking()
            .ApplyFilter(filter)
            .CountAsync(token);
    }
}
