/*
 * Reads and writes property categories through one repository whose read and write halves share
 * one AmContext and mapper. The base query on the read side only switches off tracking, and the
 * filter step returns the query unchanged. As a result, the options object narrows nothing: the
 * list returns every category and the count returns the full row total. Of these queries, only the
 * list is given an explicit order, by SerialId.
 */
namespace ixraren.data.am.module.repositories.implements
{
    using ixraren.data.am.module.db;
    using ixraren.data.am.module.models;
    using ixraren.data.am.module.repositories.extensions;
    using ixraren.data.am.module.repositories.interfaces;

    using AutoMapper;

    using Microsoft.EntityFrameworkCore;

    using System.Linq;

    #region


    #endregion

    /// <summary>
    ///    Категории свойств (только для чтения)
    /// </summary>
    internal class PropertyCategoriesReadableRepository(AmContext context, IMapper mapper)
        : ReadableRepository<PropertyCategoryOutput, PropertyCategoryFilterOptions, PropertyCategory>(context, mapper)
    {
        /// <inheritdoc />
        protected override async ValueTask<PropertyCategory> Get(PropertyCategory model, CancellationToken token)
        {
            // Only the Id is compared. The query returns null when no category has this Id, and
            // the context does not track the entity that comes back.
            return await Set.GetQuery()
                            .FirstOrDefaultAsync(x => x.Id == model.Id, token);
        }

        /// <inheritdoc />
        protected override async ValueTask<IReadOnlyCollection<PropertyCategory>> Get(
            IReadOnlyCollection<PropertyCategory> models,
            CancellationToken token)
        {
            // The Ids stay deferred until EF Core translates Contains into an IN list. For
            // example, input Ids 3, 3 and 7 return at most two rows.
            var ids = models.Select(x => x.Id);

            return await Set.GetQuery()
                            .Where(x => ids.Contains(x.Id))
                            .ToListAsync(token);
        }

        /// <inheritdoc />
        protected override IQueryable<PropertyCategory> ListQueryable(
            ListFilter<PropertyCategoryFilterOptions> filter,
            CancellationToken token)
        {
            // The base query sets no order, so SerialId is the only sort key. Without it, the
            // database is free to return rows in a different order on each call.
            return Set.GetQuery(filter.Filter)
                      .ApplyFilter(filter.Filter)
                      .OrderBy(x => x.SerialId);
        }

        /// <inheritdoc />
        protected override async ValueTask<int> Count(PropertyCategoryFilterOptions filter, CancellationToken token)
        {
            // Because the filter step changes nothing, this counts every property category row.
            return await Set.AsNoTracking()
                            .ApplyFilter(filter)
                            .CountAsync(cancellationToken: token);
        }
    }

    /// <summary>
    ///    Категории свойств (только для записи)
    /// </summary>
    internal class PropertyCategoriesWriteableRepository(AmContext context, IMapper mapper)
        : WriteableRepository<PropertyCategoryOutput, PropertyCategory>(context, mapper)
    {
    }

    /// <summary>
    ///    Категории свойств
    /// </summary>
    internal class PropertyCategoriesRepository(AmContext context, IMapper mapper)
        : Repository<PropertyCategoryOutput, PropertyCategoryFilterOptions, PropertyCategory>(
            new PropertyCategoriesReadableRepository(context, mapper),
            new PropertyCategoriesWriteableRepository(context, mapper)), IPropertyCategoryRepository
    {
    }
}
