/*
 * Reads person property values, each keyed by EntryId and PropertySchemaId. The extensions build
 * no-tracking queries that load PropertySchema and narrow rows to one entry, and the repository
 * plugs them into the base readable repository's single lookup, batch lookup, list and count.
 */
#region

using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.extensions;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;
using Microsoft.EntityFrameworkCore;

#endregion

namespace ixraren.data.am.module.repositories.implements;

using QES = QueryExtensions;

internal static class PersonPropertyRepositoryQueryExtensions
{
	public static IQueryable<PersonProperty> ApplyFilter(this IQueryable<PersonProperty> query,
		PropertyBindingFilterOutput filter)
	{
		// Only the entry's values, so Count counts what the list holds.
		return query.Where(x => x.EntryId == filter.EntryId);
	}

	public static IQueryable<PersonProperty> GetQuery(this IQueryable<PersonProperty> query)
	{
		// No entry condition; the lookups add their own key match.
		return query.AsNoTracking().Include(x => x.PropertySchema);
	}

	public static IQueryable<PersonProperty> GetQuery(this IQueryable<PersonProperty> query,
		PropertyBindingFilterOutput filter)
	{
		// Results are not tracked by the context, so changing them has no effect on a later save.
		query = query.AsNoTracking();
		query = query.Include(x => x.PropertySchema);
		query = query.Where(x => x.EntryId == filter.EntryId);
		return query;
	}
}

internal class PersonPropertyRepository(AmContext context, IMapper mapper)
	: ReadableRepository<EntryPropertyOutput, PropertyBindingFilterOutput, PersonProperty>(context, mapper),
		IPersonPropertyRepository
{
	protected override async ValueTask<PersonProperty?> Get(PersonProperty model, CancellationToken token)
	{
		return await Set.GetQuery().FirstOrDefaultAsync(x => x.EntryId == model.EntryId && x.PropertySchemaId == model.PropertySchemaId,
			token);
	}

	protected override async ValueTask<IReadOnlyCollection<PersonProperty>> Get(
		IReadOnlyCollection<PersonProperty> models,
		CancellationToken token)
	{
		// Each key pair becomes one string of both Guids with no separator; each Guid string is 36
		// characters long, so one pair cannot run into another. The Where builds the same
		// concatenation for each row so that both sides are compared in the same form.
		var ids = models.Select(x => x.EntryId.ToString() + x.PropertySchemaId.ToString()).ToArray();
		var result = await Set.GetQuery().Where(x => ids.Contains(x.EntryId.ToString() + x.PropertySchemaId.ToString())).ToListAsync(token);
		return result;
	}

	protected override IQueryable<PersonProperty> ListQueryable(ListFilter<PropertyBindingFilterOutput> filter,
		CancellationToken token)
	{
		// The EntryId restriction comes from GetQuery and again from ApplyFilter.
		var query = Set.GetQuery(filter.Filter).ApplyFilter(filter.Filter);
		return query;
	}

	protected override async ValueTask<int> Count(PropertyBindingFilterOutput filter, CancellationToken token)
	{
		// Count skips GetQuery and so has no Include, but ApplyFilter still limits it to the
		// entry's rows.
		var query = Set.AsNoTracking().ApplyFilter(filter);
		return await query.CountAsync(token);
	}
}
