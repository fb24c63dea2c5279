namespace ixraren.data.am.module.repositories.implements
{
    using ixraren.data.am.module.models;

    using Microsoft.EntityFrameworkCore;

    using System.Linq;

    /// <summary>
    ///    Дополнительные методы <see cref="PropertyCategoriesRepository" />
    /// </summary>
    internal static class PropertyCategoriesRepositoryExt
    {
        /// <summary>
        ///    Применяет фильтр запроса
        /// </summary>
        /// <param name="query">Запрос</param>
        /// <param name="filter">Фильтр</param>
        public static IQueryable<PropertyCategory> ApplyFilter(
            this IQueryable<PropertyCategory> query,
            PropertyCategoryFilterOptions filter)
        {
            // No condition is applied: every category passes whatever the filter holds.
            return query;
        }

        /// <summary>
        ///    Возвращает запрос по умолчанию
        /// </summary>
        /// <param name="query">Запрос</param>
        public static IQueryable<PropertyCategory> GetQuery(this IQueryable<PropertyCategory> query)
        {
            // The options object is passed only to match the other repositories; GetQuery does not
            // read it.
            return query.GetQuery(new PropertyCategoryFilterOptions());
        }

        /// <summary>
        ///    Возвращает запрос по умолчанию
        /// </summary>
        /// <param name="query">Запрос</param>
        /// <param name="filter">Фильтр</param>
        public static IQueryable<PropertyCategory> GetQuery(
            this IQueryable<PropertyCategory> query,
            PropertyCategoryFilterOptions filter)
        {
            // Turning tracking off is the only default step for categories; there is no sort or
            // include.
            query = query.AsNoTracking();

            return query;
        }
    }
}
