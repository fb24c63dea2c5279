/*
 * Supplies the person reads that the base readable repository calls: one or several people by Id,
 * the list query and the count, each built from Set through GetQuery and ApplyFilter.
 */
#region

using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using LinqKit;
using ixraren.data.am.module.repositories.extensions;

#endregion

namespace ixraren.data.am.module.repositories.implements;

internal class PeopleReadableRepository(AmContext context, IMapper mapper)
	: ReadableRepository<PersonOutput, PersonFilterOptions, Person>(context, mapper)
{
	protected override async ValueTask<Person?> Get(Person model, CancellationToken token)
	{
		return await Set.GetQuery().FirstOrDefaultAsync(x => x.Id == model.Id, token);
	}

	protected override async ValueTask<IReadOnlyCollection<Person>> Get(IReadOnlyCollection<Person> models, CancellationToken token)
	{
		// Only Ids are compared, so an input person with no stored row is left out of the result,
		// and a repeated Id still yields one row.
		var ids = models.Select(x => x.Id);
		return await Set.GetQuery().Where(x => ids.Contains(x.Id)).ToListAsync(token);
	}

	protected override IQueryable<Person> ListQueryable(ListFilter<PersonFilterOptions> filter, CancellationToken token)
	{
		var query = Set.GetQuery(filter.Filter).ApplyFilter(filter.Filter);
		return query;
	}

	protected override async ValueTask<int> Count(PersonFilterOptions filter, CancellationToken token)
	{
		// Count starts from Set without GetQuery, so ApplyFilter alone narrows the rows counted.
		var query = Set.AsNoTracking().ApplyFilter(filter);
		return await query.CountAsync(token);
	}
}
