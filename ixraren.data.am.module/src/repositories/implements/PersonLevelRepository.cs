/*
 * Reads links between people and access levels without tracking. Get finds links by the person id
 * and access level id pair, and List returns one page of every link along with the total count.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace ixraren.data.am.module.repositories.implements;

using System.Threading;
using System.Threading.Tasks;

internal class PersonLevelRepository(
	ILogger<PersonLevelRepository> logger,
	AmContext context,
	ITrackingRepository trackingRepository,
	IMapper mapper) : BaseRepository<PersonLevelOutput, BindingFilterOutput, PersonLevel>(logger, context, trackingRepository, mapper)
{

	public override async ValueTask<Result<PersonLevelOutput[]>> Get(PersonLevelOutput[] ids, CancellationToken token)
	{
		// Links are matched on both parts of their key.
		var keys = ids.Select(x => x.PersonId.ToString() + x.AccessLevelId.ToString()).ToArray();
		var links = await Context.PersonLevel.AsNoTracking()
			.Where(x => keys.Contains(x.PersonId.ToString() + x.AccessLevelId.ToString()))
			.ToListAsync(token);

		// Pairs with no stored link are missing from the array, and the code still reports
		// Success.
		return new Result<PersonLevelOutput[]>()
		{
			Success = ResultCode.Success,
			Value = AutoMapper.Map<PersonLevelOutput[]>(links)
		};
	}

	public override async ValueTask<ListResult<PersonLevelOutput[]>> List(BindingFilterOutput filter, CancellationToken token)
	{
		// The query reads PersonLevel rows and maps them to PersonLevelOutput.
		IQueryable<PersonLevel> query = Context.Set<PersonLevel>().AsNoTracking();
		// Taken over the whole set before paging, so Count stays the total whatever page is asked
		// for.
		var size = query.Count();

		query = query.Skip(filter.Token.PageOffset)
			.Take(filter.Token.PageSize == 0 ? 100 : filter.Token.PageSize);

		await query.LoadAsync(token);

		return new ListResult<PersonLevelOutput[]>()
		{
			ResponseToken = new()
			{
				Count = size,
				PageOffset = filter.Token.PageOffset,
				PageSize = filter.Token.PageSize
			},
			Value = AutoMapper.Map<PersonLevelOutput[]>(query)
		};
	}
}
