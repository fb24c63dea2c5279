/*
 * Builds Entity Framework Core queries over Person rows. The filter extensions narrow the set, and
 * GetQuery makes a read-only split query with sorting and the related data chosen by
 * PersonFieldsInclude flags. ApplyFilter always applies the column filter. It applies the
 * department, identifier and access-level filters only when the matching include flag is set.
 * Filtering and loading are separate calls, so a caller chains both on one IQueryable.
 */
namespace ixraren.data.am.module.repositories.implements;

using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.extensions;
using System;
using System.Linq;
using System.Linq.Expressions;
using LinqKit;
using Microsoft.EntityFrameworkCore;

internal static class PersonQueryExtensions
{

    public static IQueryable<Person> WhereLevels(this IQueryable<Person> query, PersonLevelFilter[] filters)
    {
        // Entries with an empty Guid or blank text are dropped from each list, so one filter entry
        // can feed several lists at once.
        var levelIds = filters.Where(x => x.Id != Guid.Empty).Select(x => x.Id).ToArray();
        var levelNames = filters.Where(x => !string.IsNullOrWhiteSpace(x.Name)).Select(x => x.Name).ToArray();
        var apsUids = filters.Where(x => !string.IsNullOrWhiteSpace(x.UnitUid)).Select(x => x.UnitUid).ToArray();

        // If no list has entries, no Or is added and the predicate stays true, so every row
        // passes. Once an Or is added, LinqKit drops the starting value, so a person must meet at
        // least one added condition.
        var predicate = PredicateBuilder.New<Person>(true);

        if (levelIds.Length > 0)
        {
            predicate = predicate
                .Or(x => x.AccessLevels.Any(x => levelIds.Contains(x.Id)));
            // Department levels count only when InheritAccessLevels is set. A person with no
            // direct level in levelIds but a department holding one matches only with that flag
            // on.
            predicate = predicate
                .Or(x => x.InheritAccessLevels && x.Department.AccessLevels.Any(x => levelIds.Contains(x.Id)));
        }
        if (levelNames.Length > 0)
        {
            predicate = predicate
                .Or(x => x.AccessLevels.Any(x => levelNames.Contains(x.Name)));
            predicate = predicate
                .Or(x => x.InheritAccessLevels && x.Department.AccessLevels.Any(x => levelNames.Contains(x.Name)));
        }

        if (apsUids.Length > 0)
        {
            // Matches when any access point of any direct level has a listed UnitUid.
            predicate = predicate
                .Or(x => x.AccessLevels.SelectMany(x => x.AccessPoints).Any(x => apsUids.Contains(x.UnitUid)));
            predicate = predicate
                .Or(x =>
                    x.InheritAccessLevels &&
                    x.Department.AccessLevels.SelectMany(x => x.AccessPoints).Any(x => apsUids.Contains(x.UnitUid))
                );
        }
        query = query.Where(predicate);
        return query;
    }

    public static IQueryable<Person> WhereIdentifiers(this IQueryable<Person> query, PersonIdentifierFilter[] filters)
    {

        // A null array leaves the query unchanged.
        if (filters == null)
        {
            return query;
        }
        var ids = filters.Where(x => x.Id != Guid.Empty).Select(x => x.Id).ToArray();
        var codes = filters.Where(x => !string.IsNullOrEmpty(x.Identifier)).Select(x => x.Identifier).ToArray();

        // If every entry had an empty Id and an empty Identifier, the query is returned
        // unfiltered.
        if (ids.Length == 0 && codes.Length == 0)
        {
            return query;
        }
        else
        {
            // A person passes if any of its identifiers matches a listed Id or a listed Code. For
            // example, ids empty and codes ["A1"] keeps persons with an identifier whose Code is
            // "A1".
            query = query.Where(x => x.Identifiers.Any(i => ids.Any(fId => fId == i.Id) || codes.Any(code => code == i.Code)));
        }

        return query;
    }

    public static IQueryable<Person> ApplyFilter(this IQueryable<Person> query, PersonFilterOptions filter)
    {
        query = query.WhereByColumn(filter.GroupFilter);
        // A DepartmentId is ignored unless IncludeDepartment is true, and an empty Guid means no
        // department filter.
        if (filter.Includes.IncludeDepartment)
        {
            if (filter.DepartmentFilter.DepartmentId != Guid.Empty)
            {
                query = query.Where(x => x.DepartmentId == filter.DepartmentFilter.DepartmentId);
            }
        }

        if (filter.Includes.IncludeIdentifiers)
            if (filter.IdentifierFilter?.Length > 0)
            {
                query = query.WhereIdentifiers(filter.IdentifierFilter);
            }
        if (filter.Includes.IncludeLevels)
        {
            if (filter.AccessLevelFilter?.Length > 0)
            {
                query = query.WhereLevels(filter.AccessLevelFilter);
            }
        }

        return query;
    }

    public static IQueryable<Person> GetQuery(this IQueryable<Person> query)
    {
        var filter = new PersonFilterOptions { Includes = new PersonFieldsInclude(true) };
        return query.GetQuery(filter);
    }

    public static IQueryable<Person> GetQuery(this IQueryable<Person> query, PersonFilterOptions filter)
    {
        // Loaded entities are not tracked, so edits to them are not saved through this context.
        // Each included collection loads in its own SQL query.
        query = query.AsNoTracking().AsSplitQuery();

        query = query.SortByColumn(filter.GroupSort);

        if (filter.Includes.IncludeIdentifiers)
        {
            // Identifiers load with their levels and access points even when IncludeLevels is
            // false.
            query = query.Include(x => x.Identifiers).ThenInclude(x => x.AccessLevels).ThenInclude(x => x.AccessPoints);
        }
        if (filter.Includes.IncludeLevels)
        {
            // Keeping the typed include in q lets ThenInclude chain from it. Assigning query first
            // keeps the plain include when access points are not wanted.
            var q = query.Include(x => x.AccessLevels);
            query = q;
            if (filter.Includes.IncludeAccessPoints)
            {
                query = q.ThenInclude(x => x.AccessPoints);
            }
        }
        if (filter.Includes.IncludeDepartment)
        {
            var q = query.Include(x => x.Department);
            query = q;
            // Department levels load only when IncludeLevels is also set, and their access points
            // only when IncludeAccessPoints is set as well.
            if (filter.Includes.IncludeLevels)
            {
                var _q = q.ThenInclude(x => x.AccessLevels);
                query = _q;
                if (filter.Includes.IncludeAccessPoints)
                {
                    query = _q.ThenInclude(x => x.AccessPoints);
                }
            }
        }
        if (filter.Includes.IncludePhoto)
        {
            query = query.Include(x => x.Photo);
        }
        if (filter.Includes.IncludeThumbnail)
        {
            query = query.Include(x => x.Thumbnail);
        }
        if (filter.Includes.IncludeBiometrics)
        {
            query = query.Include(x => x.Biometrics);
        }
        if (filter.Includes.IncludeVehicles)
        {
            query = query.Include(x => x.Vehicles);
        }
        if (filter.Includes.IncludePinCodes)
        {
            query = query.Include(x => x.PinCodes);
        }
        if (filter.Includes.IncludeExtendedParams)
        {
            // Extended parameters load together with their PropertySchema.
            query = query.Include(x => x.ExtendedParams).ThenInclude(x => x.PropertySchema);
        }

        return query;
    }
}
