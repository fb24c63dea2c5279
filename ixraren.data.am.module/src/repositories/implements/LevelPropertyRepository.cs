/*
 * Reads level properties through the shared readable-repository base. Rows are identified by the
 * pair of entry id and property schema id rather than by a single id. Lists are built from the
 * filter-aware query helpers, and counts apply only the filter.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.base_implements;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ixraren.data.am.module.repositories.implements;

internal class LevelPropertyRepository
    : ReadableRepository<EntryPropertyOutput, PropertyBindingFilterOutput, LevelProperty>,
    ILevelPropertyRepository
{
    public LevelPropertyRepository(AmContext context, IMapper mapper) : base(context, mapper)
    {
    }

    protected override async ValueTask<LevelProperty> Get(LevelProperty model, CancellationToken token)
    {
        // Finds the stored row matching both halves of the model's composite key, giving null when
        // no row matches.
        return await Set
            .GetQuery()
            .FirstOrDefaultAsync(x =>
                x.EntryId == model.EntryId &&
                x.PropertySchemaId == model.PropertySchemaId,
                token);
    }

    protected override async ValueTask<IReadOnlyCollection<LevelProperty>> Get(
        IReadOnlyCollection<LevelProperty> models,
        CancellationToken token)
    {
        // Each composite key is flattened into one string, the entry id's text followed by the
        // schema id's text. Rows are matched by building the same string in the query.
        var ids = models.Select(x => x.EntryId.ToString() + x.PropertySchemaId.ToString()).ToArray();

        return await Set
            .GetQuery()
            .Where(x => ids.Contains(x.EntryId.ToString() + x.PropertySchemaId.ToString()))
            .ToListAsync(token);
    }

    protected override IQueryable<LevelProperty> ListQueryable(
        ListFilter<PropertyBindingFilterOutput> filter,
        CancellationToken token)
    {
        return Set
            .GetQuery(filter.Filter)
            .ApplyFilter(filter.Filter);
    }

    /// <summary>
    /// Counting applies the filter directly to an untracked set and skips GetQuery, whose shaping
    /// does not change the number of rows.
    /// </summary>
    protected override async ValueTask<int> Count(
        PropertyBindingFilterOutput filter,
        CancellationToken token)
    {
        return await Set
            .AsNoTracking()
            .ApplyFilter(filter)
            .CountAsync(token);
    }
}
