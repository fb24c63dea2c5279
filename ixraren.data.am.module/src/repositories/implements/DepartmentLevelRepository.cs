/*
 * Reads links between departments and access levels without tracking. Get matches links on their
 * two ids together, and List pages through all links and reports the full count with one page.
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

internal class DepartmentLevelRepository(
	ILogger<DepartmentLevelRepository> logger,
	AmContext context,
	ITrackingRepository trackingRepository,
	IMapper mapper) : BaseRepository<DepartmentLevelOutput, BindingFilterOutput, DepartmentLevel>(logger, context, trackingRepository, mapper)
{

	public override async ValueTask<Result<DepartmentLevelOutput[]>> Get(DepartmentLevelOutput[] ids, CancellationToken token)
	{
		// Links are matched on both parts of their key.
		var keys = ids.Select(x => x.DepartmentId.ToString() + x.AccessLevelId.ToString()).ToArray();
		var links = await Context.DepartmentLevel.AsNoTracking()
			.Where(x => keys.Contains(x.DepartmentId.ToString() + x.AccessLevelId.ToString()))
			.ToListAsync(token);

		// Requested pairs that have no link are left out, the result is still Success, and an
		// empty input gives an empty array.
		return new Result<DepartmentLevelOutput[]>()
		{
			Success = ResultCode.Success,
			Value = AutoMapper.Map<DepartmentLevelOutput[]>(links)
		};
	}

	public override async ValueTask<ListResult<DepartmentLevelOutput[]>> List(BindingFilterOutput filter, CancellationToken token)
	{
		// The query reads DepartmentLevel entities; the mapping to
		// DepartmentLevelOutput decides the shape.
		IQueryable<DepartmentLevel> query = Context.Set<DepartmentLevel>().AsNoTracking();
		// Counted before paging, so Count is the total: with 350 links, offset 300 and page size
		// 100, Count is 350 and 50 links come back.
		var size = query.Count();

		// A PageSize of 0 takes 100 rows, while the response token repeats the 0 that was sent.
		query = query.Skip(filter.Token.PageOffset)
			.Take(filter.Token.PageSize == 0 ? 100 : filter.Token.PageSize);

		await query.LoadAsync(token);

		return new ListResult<DepartmentLevelOutput[]>()
		{
			ResponseToken = new()
			{
				Count = size,
				PageOffset = filter.Token.PageOffset,
				PageSize = filter.Token.PageSize
			},
			Value = AutoMapper.Map<DepartmentLevelOutput[]>(query)
		};
	}
}
