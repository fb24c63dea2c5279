/*
 * Builds the queries for links between people and regions. ApplyFilter narrows rows by the group
 * column filter, then by person, region and access point, each only when its option is set, and
 * all conditions combine with AND. GetQuery sets up an untracked split query and sorts it. It
 * always loads the linked person and region, and it adds each further person navigation only when
 * that include flag is on.
 */
namespace ixraren.data.am.module.repositories.implements
{
    using ixraren.data.am.module.models;
    using ixraren.data.am.module.repositories.extensions;

    using Microsoft.EntityFrameworkCore;

    using System.Linq;

    /// <summary>
    ///    Дополнительные методы <see cref="RegionPersonLinksRepository" />
    /// </summary>
    internal static class RegionsPersonLinkRepositoryExt
    {
        /// <summary>
        ///    Применяет фильтр
        /// </summary>
        /// <param name="query">Запрос</param>
        /// <param name="filter">Фильтр</param>
        public static IQueryable<RegionPersonLink> ApplyFilter(
            this IQueryable<RegionPersonLink> query,
            RegionPersonLinkFilterOptions filter)
        {
            query = query.WhereByColumn(filter.GroupFilter);

            // A null PersonId means any person. For example, PersonId set, RegionId null and an
            // empty AccessPointId leave only the group filter and the person condition.
            if (filter.PersonId.HasValue)
            {
                query = query.Where(x => x.PersonId == filter.PersonId.Value);
            }

            if (filter.RegionId.HasValue)
            {
                query = query.Where(x => x.RegionId == filter.RegionId.Value);
            }

            // Both null and an empty string mean no access point restriction, so an empty id can
            // never be searched for.
            if (!string.IsNullOrEmpty(filter.AccessPointId))
            {
                query = query.Where(x => x.AccessPointId == filter.AccessPointId);
            }

            return query;
        }

        /// <summary>
        ///    Получает запрос
        /// </summary>
        /// <param name="query">Запрос</param>
        public static IQueryable<RegionPersonLink> GetQuery(this IQueryable<RegionPersonLink> query)
        {
            // The fresh options object means the sort and include flags take whatever defaults
            // that type sets.
            return query.GetQuery(new RegionPersonLinkFilterOptions());
        }

        /// <summary>
        ///    Получает запрос
        /// </summary>
        /// <param name="query">Запрос</param>
        /// <param name="filter">Фильтр</param>
        public static IQueryable<RegionPersonLink> GetQuery(
            this IQueryable<RegionPersonLink> query,
            RegionPersonLinkFilterOptions filter)
        {
            // A split query loads each included navigation in its own SQL statement rather than
            // one join whose rows multiply when several collections are included.
            query = query.AsNoTracking()
                         .AsSplitQuery();

            query = query.SortByColumn(filter.GroupSort);
            query = query.OrderBy(x => x.PassageTime);

            query = query.Include(x => x.Person);
            query = query.Include(x => x.Region);

            // filter.Includes must not be null. Each flag adds one navigation of Person, so with
            // every flag off the query loads only the link, the person and the region.
            if (filter.Includes.IncludeDepartment)
            {
                query = query.Include(x => x.Person.Department);
            }

            if (filter.Includes.IncludeLevels)
            {
                query = query.Include(x => x.Person.AccessLevels);
            }

            if (filter.Includes.IncludeIdentifiers)
            {
                query = query.Include(x => x.Person.Identifiers);
            }

            if (filter.Includes.IncludePinCodes)
            {
                query = query.Include(x => x.Person.PinCodes);
            }

            if (filter.Includes.IncludeVehicles)
            {
                query = query.Include(x => x.Person.Vehicles);
            }

            if (filter.Includes.IncludeExtendedParams)
            {
                query = query.Include(x => x.Person.ExtendedParams);
            }

            if (filter.Includes.IncludePhoto)
            {
                query = query.Include(x => x.Person.Photo);
            }

            if (filter.Includes.IncludeThumbnail)
            {
                query = query.Include(x => x.Person.Thumbnail);
            }

            return query;
        }
    }
}
