/*
 * Reads and upserts property schemes. Get and List load schemes without tracking and include their
 * category, and List is limited to one entry type and paged. Update matches each incoming scheme
 * by entry type and property id, saves, and then passes the detected changes to the tracking
 * repository.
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

internal class PropertySchemesRepository(
	ILogger<PeopleRepository> logger,
	AmContext context,
	ITrackingRepository trackingRepository,
	IMapper mapper) : BaseRepositoryEx<PropertySchemeOutput, PropertySchemeFilterOptions, PropertyScheme>(logger, context, trackingRepository, mapper)
{
	public override async ValueTask<Result<PropertySchemeOutput>> Get(PropertySchemeOutput id, CancellationToken token)
	{
		// Looked up by Id, and a missing scheme gives NotFound with no value.
		PropertyScheme model = Context.PropertySchemes.AsNoTracking().Include(x=> x.PropertyCategory)
			.FirstOrDefault(x => x.Id == id.Id);

		if (model == null)
			return new()
			{
				Success = ResultCode.NotFound
			};

		return new()
		{
			Success = ResultCode.Success,
			Value = AutoMapper.Map<PropertySchemeOutput>(model)
		};
	}

	public override async ValueTask<ListResult<PropertySchemeOutput[]>> List(PropertySchemeFilterOptions filter, CancellationToken token)
	{
		// The filter's EntryType is compared as an int because the entity holds it as one.
		IQueryable<PropertyScheme> query = Context.PropertySchemes.AsNoTracking().Where(x=> x.EntryType == (int)filter.EntryType);
		// Counted before the include and paging, so Count is the number of schemes for that entry
		// type across all pages.
		var size = query.Select(x => x.Id).Count();

		query = query.Include(x=> x.PropertyCategory)
			.Skip(filter.Token.PageOffset)
			.Take(filter.Token.PageSize == 0 ? 100 : filter.Token.PageSize);

		await query.LoadAsync(token);

		return new ListResult<PropertySchemeOutput[]>()
		{
			ResponseToken = new()
			{
				Count = size,
				PageOffset = filter.Token.PageOffset,
				PageSize = filter.Token.PageSize
			},
			Value = AutoMapper.Map<PropertySchemeOutput[]>(query)
		};
	}

	public override async ValueTask<Result<PropertySchemeOutput[]>> Update(CancellationToken token, params PropertySchemeOutput[] models)
	{
		Logger.LogDebug("Update {Name}", typeof(PropertySchemeOutput).Name);
		// Clearing the tracker first means each lookup returns a freshly tracked scheme.
		Context.ChangeTracker.Clear();

		var query = Context.PropertySchemes;
		var internalModels = new List<PropertyScheme>(models.Length);
		foreach (PropertySchemeOutput model in models)
		{
			var internalModel = AutoMapper.Map<PropertyScheme>(model);
			// An existing scheme is matched on its entry type and property id, not on the model's
			// Id.
			PropertyScheme? scheme = await query.FirstOrDefaultAsync(x => x.EntryType == internalModel.EntryType &&
					x.PropertyId == internalModel.PropertyId);

			if(scheme != null)
			{
				Context.PropertySchemes.Entry(scheme).ChangeValues(model, Logger);
				internalModels.Add(scheme);
				continue;
			}

			// Update rather than Add lets EF Core mark the scheme Added when its generated key is
			// unset and Modified when the model carries a key.
			Context.PropertySchemes.Update(internalModel);
			internalModels.Add(internalModel);

		}

		List<Changes<object>> ch = [];
		// Collected before SaveChangesAsync resets the tracked states, and pushed only after the
		// save has succeeded.
		ch.AddRange(Context.DetectChanges());

		Changes<object>[] chs = [.. ch];
		await Context.SaveChangesAsync(token);
		await Tracking.Push(chs);
		return new()
		{
			Success = ResultCode.Success,
			Value = AutoMapper.Map<PropertySchemeOutput[]>(internalModels)
		};
	}
}
