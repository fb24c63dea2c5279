namespace ixraren.data.am.module.repositories.implements
{
    using ixraren.data.am.module.models;
    using ixraren.data.am.module.repositories.extensions;

    using Microsoft.EntityFrameworkCore;

    using System.Linq;

    /// <summary>
    ///    Дополнительные методы <see cref="PinCodesRepository" />
    /// </summary>
    internal static class PinCodesRepositoryExt
    {
        /// <summary>
        ///    Применяет фильтр запроса
        /// </summary>
        /// <param name="query">Запрос</param>
        /// <param name="filter">Фильтр</param>
        public static IQueryable<PinCode> ApplyFilter(this IQueryable<PinCode> query, PinCodeFilterOptions filter)
        {
            // Column conditions from GroupFilter are applied before the PersonId condition; both
            // narrow the query, so their order does not change the result.
            query = query.WhereByColumn(filter.GroupFilter);

            // Guid.Empty means no person was chosen; in that case PIN codes of all persons remain.
            if (filter.PersonId != Guid.Empty)
            {
                query = query.Where(x => x.PersonId == filter.PersonId);
            }

            return query;
        }

        /// <summary>
        ///    Возвращает запрос по умолчанию
        /// </summary>
        /// <param name="query">Запрос</param>
        public static IQueryable<PinCode> GetQuery(this IQueryable<PinCode> query)
        {
            // A fresh options object means the default sort from GroupSort, with no caller
            // preferences.
            return query.GetQuery(new PinCodeFilterOptions());
        }

        /// <summary>
        ///    Возвращает запрос по умолчанию
        /// </summary>
        /// <param name="query">Запрос</param>
        /// <param name="filter">Фильтр</param>
        public static IQueryable<PinCode> GetQuery(this IQueryable<PinCode> query, PinCodeFilterOptions filter)
        {
            // Rows read here are not tracked, so changes to them are not saved unless attached
            // again through the writeable repository.
            query = query.AsNoTracking();
            query = query.SortByColumn(filter.GroupSort);

            return query;
        }
    }
}
