/*
 * Builds department queries in two steps. GetQuery applies no-tracking, split loading, sorting and
 * optional includes of related data, and ApplyFilter narrows the rows. Callers chain the two.
 */
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.extensions;
using Microsoft.EntityFrameworkCore;
using LinqKit;

namespace ixraren.data.am.module.repositories.implements
{
    internal static class DepartmentQueryExtensions
    {
        public static IQueryable<Department> ApplyFilter(
            this IQueryable<Department> query,
            DepartmentFilterOptions filter)
        {
            query = query.WhereByColumn(filter.GroupFilter);
            if (filter.Includes.IncludeDepartments)
            {
                // With related departments included and no column constraints, only top-level
                // departments come back, so children appear through their parent's Departments
                // collection rather than again as rows.
                if (filter.GroupFilter.FilterConstraint == null || filter.GroupFilter.FilterConstraint.Length == 0)
                {
                    query = query.Where(x => x.DepartmentId == null);
                }
            }

            // Guid.Empty means no parent filter, and any other value keeps only direct children of
            // that department.
            if (filter.DepartmentId != Guid.Empty)
                query = query.Where(x => x.DepartmentId == filter.DepartmentId);

            return query;
        }

        public static IQueryable<Department> GetQuery(this IQueryable<Department> query)
        {
            var def = new DepartmentFilterOptions { Includes = new(true) };
            return query.GetQuery(def);
        }

        public static IQueryable<Department> GetQuery(this IQueryable<Department> query,
            DepartmentFilterOptions filter)
        {
            // AsSplitQuery loads each included collection with its own SQL query rather than one
            // wide join. AsNoTracking leaves the returned entities untracked, so changes to them
            // are not saved.
            query = query
                .AsNoTracking()
                .AsSplitQuery()
                .SortByColumn(filter.GroupSort);

            if (filter.Includes.IncludePeople)
                query = query.Include(x => x.People);
            if (filter.Includes.IncludeDepartments)
                query = query.Include(x => x.Departments);
            if (filter.Includes.IncludeLevels)
                query = query.Include(x => x.AccessLevels);
            if (filter.Includes.IncludeExtendedParams)
                query = query.Include(x => x.ExtendedParams).ThenInclude(x => x.PropertySchema);

            return query;
        }
    }
}
