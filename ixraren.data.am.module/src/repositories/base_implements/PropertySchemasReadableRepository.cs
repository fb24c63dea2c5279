/*
 * Reads property schemas of any concrete schema type: one by Id, a batch by Ids, a listing in
 * SerialId order, and a count. Single, batch and listing reads go through GetQuery, which returns
 * untracked results with each schema's PropertyCategory loaded.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;

using AutoMapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;

namespace ixraren.data.am.module.repositories.base_implements;

internal static class PropertySchemaExtensions
{
    public static IQueryable<TPropertySchema> ApplyFilter<TPropertySchema>(
        this IQueryable<TPropertySchema> query, PropertySchemaFilterOptions filter)
        where TPropertySchema: PropertySchema
    {

        return query;
    }

    public static IQueryable<TPropertySchema> GetQuery<TPropertySchema>(
        this IQueryable<TPropertySchema> query)
        where TPropertySchema: PropertySchema
    {
        return GetQuery(query, default);
    }

    public static IQueryable<TPropertySchema> GetQuery<TPropertySchema>(
        this IQueryable<TPropertySchema> query, PropertySchemaFilterOptions filter)
        where TPropertySchema: PropertySchema
    {
        // Results are untracked, so later changes to them are not saved by this context; Include
        // loads the category in the same query.
        query = query.AsNoTracking()
            .Include(x => x.PropertyCategory);

        return query;
    }
}

internal class PropertySchemasReadableRepository<TPropertySchema> : ReadableRepository<PropertySchemaOutput, PropertySchemaFilterOptions, TPropertySchema>
    where TPropertySchema : PropertySchema, new()
{
    public PropertySchemasReadableRepository(AmContext context, IMapper mapper) : base(context, mapper)
    {
    }

    protected override async ValueTask<TPropertySchema> Get(TPropertySchema model, CancellationToken token)
    {
        // Only the Id is compared; when no schema matches, the result is null rather than an
        // exception.
        return await Set.GetQuery()
            .FirstOrDefaultAsync(x => x.Id == model.Id, token);
    }

    protected override async ValueTask<IReadOnlyCollection<TPropertySchema>> Get(IReadOnlyCollection<TPropertySchema> models, CancellationToken token)
    {
        // The Id sequence is captured by the query and sent as a list of values; Ids that match
        // nothing are simply absent, so the result can be shorter than models, and an empty models
        // gives an empty list.
        var ids = models.Select(x => x.Id);
        return await Set.GetQuery().Where(x => ids.Contains(x.Id))
            .ToListAsync(token);
    }

    protected override IQueryable<TPropertySchema> ListQueryable(ListFilter<PropertySchemaFilterOptions> filter, CancellationToken token)
    {
        // Ordering by SerialId gives the listing a stable, repeatable order, so taking successive
        // slices of it does not repeat or skip schemas.
        return Set.GetQuery(filter.Filter)
            .ApplyFilter(filter.Filter)
            .OrderBy(x => x.SerialId);
    }

    protected override async ValueTask<int> Count(PropertySchemaFilterOptions filter, CancellationToken token)
    {
        // The count skips the Include, which is not needed to count rows.
        return await Set.AsNoTracking().ApplyFilter(filter).CountAsync(token);
    }
}
