/*
 * Base for repositories of an entry's property values, where a derived class supplies the set to
 * query. List returns one page of a single entry's values with their property scheme. Update
 * upserts values by entry and scheme, saves them, and then passes the detected changes to the
 * tracking repository.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.extensions;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace ixraren.data.am.module.repositories.implements;

using System.Threading;
using System.Threading.Tasks;

internal abstract class EntryPropertyRepository<TIn, T>(
	ILogger<EntryPropertyRepository<TIn, T>> logger,
	AmContext context,
	ITrackingRepository trackingRepository,
	IMapper mapper) : BaseRepository<EntryPropertyOutput, PropertyBindingFilterOutput, TIn>(logger, context, trackingRepository, mapper)
	where TIn : EntryProperty<T>, new()
	where T : class
{
	/// <summary>
	/// Update also looks up existing values through this set.
	/// </summary>
	protected abstract IQueryable<EntryProperty<T>> EntryProperties { get; }

	public override async ValueTask<ListResult<EntryPropertyOutput[]>> List(PropertyBindingFilterOutput filter, CancellationToken token)
	{
		IQueryable<EntryProperty<T>> query = EntryProperties.AsNoTracking()
			.Where(x=> x.EntryId == filter.EntryId);
		// Counts all values of the entry before paging, so the token's Count is the total across
		// pages.
		var size = query.Select(x => x.PropertySchemeId).Count();

		query = query.Skip(filter.Token.PageOffset)
			.Take(filter.Token.PageSize == 0 ? 100 : filter.Token.PageSize)
			.Include(x=> x.PropertyScheme);

		await query.LoadAsync(token);

		return new ListResult<EntryPropertyOutput[]>()
		{
			ResponseToken = new()
			{
				Count = size,
				PageOffset = filter.Token.PageOffset,
				PageSize = filter.Token.PageSize
			},
			Value = AutoMapper.Map<EntryPropertyOutput[]>(query)
		};
	}

	public override async ValueTask<Result<EntryPropertyOutput[]>> Update(CancellationToken token, params EntryPropertyOutput[] models)
	{
		Logger.LogDebug("Upsert {Name}", typeof(EntryPropertyOutput).Name );
		// Drops entities tracked by earlier calls so that the lookups below return fresh
		// instances.
		Context.ChangeTracker.Clear();

		var internalModels = new List<EntryProperty<T>>(models.Length);
		foreach (EntryPropertyOutput model in models)
		{
			var internalModel = AutoMapper.Map<TIn>(model);
			// A value is identified by its scheme id and entry id together, not by a key of its
			// own.
			var entry = await EntryProperties.Include(x => x.PropertyScheme).FirstOrDefaultAsync(x => x.PropertySchemeId == internalModel.PropertySchemeId &&
				x.EntryId == internalModel.EntryId, token);

			if (entry is not null)
			{
				// A found value takes the incoming model's values, and otherwise the mapped model
				// is added as new.
				Context.Entry(entry).ChangeValues(model, Logger);
				internalModels.Add(entry);
				continue;
			}

			Context.Add(internalModel);
			internalModels.Add(internalModel);
		}

		List<Changes<object>> ch = [];
		// Gathered before saving, because saving accepts the changes and resets the entries to
		// unchanged.
		ch.AddRange(Context.DetectChanges());

		Changes<object>[] chs = [.. ch];
		await Context.SaveChangesAsync(token);
		// Reached only once the save has succeeded.
		await Tracking.Push(chs);
		return new()
		{
			Success = ResultCode.Success,
			Value = AutoMapper.Map<EntryPropertyOutput[]>(internalModels)
		};
	}
}
