namespace ixraren.data.am.module.repositories.implements
{
    using ixraren.data.am.module.models;
    using ixraren.data.am.module.repositories.extensions;

    using Microsoft.EntityFrameworkCore;

    using System.Linq;

    /// <summary>
    ///    Дополнительные методы <see cref="RegionsRepository" />
    /// </summary>
    internal static class RegionsRepositoryExt
    {
        /// <summary>
        ///    Применяет фильтр запроса
        /// </summary>
        /// <param name="query">Запрос</param>
        /// <param name="filter">Фильтр</param>
        public static IQueryable<Region> ApplyFilter(this IQueryable<Region> query, RegionFilterOptions filter)
        {
            // GroupFilter is the only region condition; with no column conditions all regions
            // pass.
            query = query.WhereByColumn(filter.GroupFilter);

            return query;
        }

        /// <summary>
        ///    Возвращает запрос по умолчанию
        /// </summary>
        /// <param name="query">Запрос</param>
        public static IQueryable<Region> GetQuery(this IQueryable<Region> query)
        {
            // Unlike the other repositories, the default options switch every include flag on.
            var filter = new RegionFilterOptions
            {
                Includes = new RegionFieldsInclude(true)
            };

            return query.GetQuery(filter);
        }

        /// <summary>
        ///    Возвращает запрос по умолчанию
        /// </summary>
        /// <param name="query">Запрос</param>
        /// <param name="filter">Фильтр</param>
        public static IQueryable<Region> GetQuery(this IQueryable<Region> query, RegionFilterOptions filter)
        {
            query = query.AsNoTracking();
            // Sorting follows GroupSort from the caller's options.
            query = query.SortByColumn(filter.GroupSort);

            return query;
        }
    }
}
