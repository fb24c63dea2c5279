/*
 * Gives read-only repositories a shared base: public models T are mapped by AutoMapper to entities
 * TIn, and subclasses supply the lookup, list query and count. Each loaded entity set goes through
 * context.Flags.Fill before being mapped back to T. List returns one page capped at 100 rows.
 * StreamData yields pages capped at 20 until the offset reaches a count taken once up front.
 */
using AutoMapper;
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;
using Microsoft.EntityFrameworkCore;

namespace ixraren.data.am.module.repositories;

internal abstract class ReadableRepository<T, TFilter, TIn> : IReadableRepository<T, TFilter>
	where TIn : class, new()
{
	private readonly AmContext context;
	private readonly IMapper mapper;

	// Dependencies can be accessible via service locator
	// but prefer this if they are used in multiple places
	// because having them in the constructor is easier to test
	protected ReadableRepository(AmContext context, IMapper mapper)
	{
		this.context = context;
		this.mapper = mapper;
	}

	internal DbSet<TIn> Set => context.Set<TIn>();

	public virtual async ValueTask<Result<T>> Get(T model, CancellationToken token)
	{
		var inModel = mapper.Map<TIn>(model);
		var entity = await Get(inModel, token);
		if (entity is null)
		{
			// A null from the subclass lookup becomes NotFound with no Value.
			return new Result<T> {
				Success = ResultCode.NotFound
			};
		}

		await context.Flags.Fill(context, [entity], token);
		return new Result<T> {
			Success = ResultCode.Success,
			Value = mapper.Map<T>(entity)
		};
	}

	public virtual async ValueTask<Result<T[]>> Get(T[] models, CancellationToken token)
	{
		// Missing entities are not reported, so the batch result is Success even when fewer items
		// come back than were asked for.
		var inModel = mapper.Map<TIn[]>(models);
		var entities = await Get(inModel, token);
		await context.Flags.Fill(context, entities, token);
		return new Result<T[]> {
			Success = ResultCode.Success,
			Value = mapper.Map<T[]>(entities)
		};
	}

	public virtual async ValueTask<ListResult<T[]>> List(ListFilter<TFilter> filter, CancellationToken token)
	{
		var count = await Count(filter.Filter, token);
		var queryable = ListQueryable(filter, token);

		var maxPerPage = 100;
		// A PageSize of 0 or 250 becomes 100, and 40 stays 40.
		var pageSize = filter.Token.PageSize <= 0 || filter.Token.PageSize > maxPerPage ? maxPerPage : filter.Token.PageSize;
		// PageOffset counts skipped rows, not pages.
		var entityResult = await queryable.Skip(filter.Token.PageOffset).Take(pageSize).ToListAsync(token);
		await context.Flags.Fill(context, entityResult, token);

		var data = mapper.Map<T[]>(entityResult);
		return new ListResult<T[]> {
			ResponseToken = new() {
				Count = count,
				PageOffset = filter.Token.PageOffset,
				PageSize = data.Length
			},
			Value = data
		};
	}

	public virtual async IAsyncEnumerable<ListResult<T[]>> StreamData(
		ListFilter<TFilter> filter, 
		[System.Runtime.CompilerServices.EnumeratorCancellation]
		CancellationToken token)
	{
		var count = await Count(filter.Filter, token);
		var queryable = ListQueryable(filter, token);
		var maxPerPage = 20;
		// The cap here is 20, so a requested PageSize of 50 becomes 20.
		var pageSize = filter.Token.PageSize <= 0 || filter.Token.PageSize > maxPerPage ? maxPerPage : filter.Token.PageSize;
		var offset = filter.Token.PageOffset;
		// With offset 0, count 45 and page size 20, pages start at 0, 20 and 40, and the last page
		// holds 5 rows.
		while (offset < count)
		{
			var entityResult = await queryable.Skip(offset).Take(pageSize).ToListAsync(token);
			await context.Flags.Fill(context, entityResult, token);
			var data = mapper.Map<T[]>(entityResult);
			yield return new ListResult<T[]> {

				ResponseToken = new() {
					Count = count,
					PageOffset = offset,
					PageSize = data.Length
				},
				Value = data
			};

			offset += pageSize;
		}
	}

	// null is required for to return 404 to the user
	protected abstract ValueTask<TIn?> Get(TIn model, CancellationToken token);
	protected abstract ValueTask<IReadOnlyCollection<TIn>> Get(IReadOnlyCollection<TIn> models, CancellationToken token);
	protected abstract IQueryable<TIn> ListQueryable(ListFilter<TFilter> filter, CancellationToken token);
	protected abstract ValueTask<int> Count(TFilter filter, CancellationToken token);
}
