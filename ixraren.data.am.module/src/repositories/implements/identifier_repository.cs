/*
 * Reads Identifier entities with optional nested related data, using split queries and no change
 * tracking. GetQuery sorts by the filter's GroupSort and then chains includes: access levels, then
 * their access points, timezones and weekly schedules. Each deeper level is added only when the
 * one above it is on. ApplyFilter narrows rows by GroupFilter. The repository uses the default
 * includes for lookups by id, the caller's filter for listing, and a bare filtered query for
 * counting.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.extensions;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;
using LinqKit;
using Microsoft.EntityFrameworkCore;

namespace ixraren.data.am.module.repositories.implements
{
    internal static class IdentifierEx
    {
        public static IQueryable<Identifier> ApplyFilter(this IQueryable<Identifier> query, IdentifierFilterOptions filter)
        {
            // Only GroupFilter narrows rows here; sorting and includes are left to GetQuery.
            query = query.WhereByColumn(filter.GroupFilter);

            return query;
        }

        public static IQueryable<Identifier> GetQuery(this IQueryable<Identifier> query)
        {
            // Only Includes is set, so the lookups get whatever includes that setting enables.
            var filter = new IdentifierFilterOptions
            {
                Includes = new(true)
            };

            return GetQuery(query, filter);
        }

        public static IQueryable<Identifier> GetQuery(this IQueryable<Identifier> query, IdentifierFilterOptions filter)
        {
            // Split queries load each included collection in its own SQL query, which avoids the
            // row multiplication of joining several collections at once.
            query = query.AsNoTracking()
                .AsSplitQuery()
                .SortByColumn(filter.GroupSort);

			if (filter.Includes.IncludeLevels)
            {
                var levelInclude = query.Include(x => x.AccessLevels);

                // The query is reassigned at each depth so it holds the deepest chain taken, while
                // the typed include variable keeps ThenInclude available for the next level.
                query = levelInclude;

                // A nested flag counts only when every flag above it is set; for example,
                // IncludeTimezones with IncludeAccessPoints off adds nothing.
                if (filter.Includes.IncludeAccessPoints)
                {
                    var apInclude = levelInclude.ThenInclude(x => x.AccessPoints);

                    query = apInclude;
                    
                    if (filter.Includes.IncludeTimezones)
                    {
                        var tInclude = apInclude.ThenInclude(x => x.Timezone);
                        query = tInclude;

                        if (filter.Includes.IncludeTimezoneIntervals)
                        {
                            query = tInclude.ThenInclude(x => x.WeeklySchedule);
                        }
                    }
                }

                // The person's access levels and the person's department's access levels are added
                // whenever IncludeLevels is set, whatever the deeper flags say.
                query = query
                        .Include(x => x.Person)
                            .ThenInclude(x => x.AccessLevels)
                        .Include(x => x.Person)
                            .ThenInclude(x => x!.Department)
                                .ThenInclude(x => x!.AccessLevels);
            }

            return query;
        }        
    }

    internal class IdentifiersReadableRepository :
        ReadableRepository<IdentifierOutput, IdentifierFilterOptions, Identifier>
    {
        public IdentifiersReadableRepository(AmContext context, IMapper mapper) : base(context, mapper)
        { }

        protected override async ValueTask<Identifier?> Get(Identifier model, CancellationToken token)
        {
            // Uses the default includes whatever filter the caller listed with.
            return await 
                    Set
                    .GetQuery()
                    .FirstOrDefaultAsync(x => x.Id == model.Id, token);
        }

        protected override async ValueTask<IReadOnlyCollection<Identifier>> Get(IReadOnlyCollection<Identifier> models, CancellationToken token)
        {
            // An empty input gives an empty list, since Contains then matches no row.
            var ids = models.Select(x => x.Id);

            return await Set
                .GetQuery()
                .Where(x => ids.Contains(x.Id))
                .ToListAsync(token);
        }

        protected override IQueryable<Identifier> ListQueryable(ListFilter<IdentifierFilterOptions> filter, CancellationToken token)
        {
            return 
                Set.GetQuery(filter.Filter)
                .ApplyFilter(filter.Filter);
        }

        protected override async ValueTask<int> Count(IdentifierFilterOptions filter, CancellationToken token)
        {
            // Counting leaves out sorting and includes, which do not change the row count.
            return await Set.AsNoTracking().ApplyFilter(filter).CountAsync(token);
        }
    }
}
