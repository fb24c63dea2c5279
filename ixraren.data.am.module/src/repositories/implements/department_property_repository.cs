/*
 * Reads department property bindings, each found by an entry id and a property schema id, with
 * their schema loaded and no change tracking. The extension methods build the queries. GetQuery
 * adds no-tracking and the schema include, optionally narrowed by EntryId, while ApplyFilter
 * narrows by EntryId alone. The repository's overrides combine them for single and batch lookups,
 * listing and counting.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;
using LinqKit;
using Microsoft.EntityFrameworkCore;

namespace ixraren.data.am.module.repositories.implements
{
    internal static class DepartmentPropertyEx
    {
        /// <summary>
        /// Narrows to the entry's values, so Count counts what the list holds.
        /// </summary>
        public static IQueryable<DepartmentProperty> ApplyFilter(this IQueryable<DepartmentProperty> query, PropertyBindingFilterOutput filter)
        {
            return query.Where(x => x.EntryId == filter.EntryId);
        }

        public static IQueryable<DepartmentProperty> GetQuery(this IQueryable<DepartmentProperty> query)
        {
            // The single lookup, the batch lookup and the list share this no-tracking query with
            // its schema include.
            return query.AsNoTracking().Include(x => x.PropertySchema);
        }

        public static IQueryable<DepartmentProperty> GetQuery(this IQueryable<DepartmentProperty> query, PropertyBindingFilterOutput filter)
        {
            query = query
                        .AsNoTracking()
                        .Include(x => x.PropertySchema)
                        .Where(x => x.EntryId == filter.EntryId);

            return query;
        }
    }

    internal class DepartmentPropertyRepository :
        ReadableRepository<EntryPropertyOutput, PropertyBindingFilterOutput, DepartmentProperty>,
        IDepartmentPropertyRepository
    {
        public DepartmentPropertyRepository(AmContext context, IMapper mapper) : base(context, mapper)
        {
        }

        protected override async ValueTask<DepartmentProperty?> Get(DepartmentProperty model, CancellationToken token)
        {
            // A binding is matched on both its entry id and its schema id, since the entry id
            // alone can match several rows.
            return await
                        (Set.GetQuery())
                        .FirstOrDefaultAsync(x => x.EntryId == model.EntryId && x.PropertySchemaId == model.PropertySchemaId, token);
        }

        protected override async ValueTask<IReadOnlyCollection<DepartmentProperty>> Get(IReadOnlyCollection<DepartmentProperty> models, CancellationToken token)
        {
            // Each pair becomes one string joining the two ids' text. The Where builds the same
            // string per row, so a single Contains tests both parts at once. An empty input gives
            // an empty list.
            var ids = models.Select(x => x.EntryId.ToString() + x.PropertySchemaId.ToString()).ToArray();
            
            return await Set
                .GetQuery()
                .Where(x => ids.Contains(x.EntryId.ToString() + x.PropertySchemaId.ToString()))
                .ToListAsync(token);
        }

        protected override IQueryable<DepartmentProperty> ListQueryable(ListFilter<PropertyBindingFilterOutput> filter, CancellationToken token)
        {
            // The list is filtered by the filter's EntryId.
            return Set.GetQuery(filter.Filter).ApplyFilter(filter.Filter);
        }

        protected override async ValueTask<int> Count(PropertyBindingFilterOutput filter, CancellationToken token)
        {
            // Counting skips the include, which does not change the number of rows, but keeps the
            // same EntryId filter as the list.
            return await Set.AsNoTracking().ApplyFilter(filter).CountAsync(token);
        }
    }
}
