/*
 * Stores the links between persons and regions. Update upserts links one per person, saves them
 * and pushes the detected changes to tracking. List filters links, counts the matches, eagerly
 * loads the person and region and returns one page ordered by passage time.
 */
using System.Data.Common;
using AutoMapper;
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.extensions;
using ixraren.data.am.module.repositories.interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Npgsql;

namespace ixraren.data.am.module.repositories.implements;

internal class RegionPersonLinksRepository(
    ILogger<RegionPersonLinksRepository> logger,
    AmContext context,
    ITrackingRepository trackingRepository,
    IMapper mapper
) : BaseRepositoryEx<RegionPersonLinkOutput, RegionPersonLinkFilterOptions, RegionPersonLink>(logger, context, trackingRepository, mapper)
{
    /// <summary>
    /// Models whose region does not exist are logged and skipped. They are also left out of the
    /// returned array.
    /// </summary>
    public override async ValueTask<Result<RegionPersonLinkOutput[]>> Update(CancellationToken token, params RegionPersonLinkOutput[] models)
    {
        var entities = new List<RegionPersonLink>();

        foreach (var m in models)
        {
            if (!await Context.Regions.AsNoTracking().AnyAsync(x => x.Id == m.RegionId, token))
            {
                Logger.LogWarning("Regions is not existed in database regionId: {m.RegionId}", m.RegionId);
                continue;
            }

            // Links are looked up by PersonId alone. The first link found for a person is moved to
            // the new region instead of adding a second link.
            var rp = await Context.RegionPersonLinks.FirstOrDefaultAsync(r => r.PersonId == m.PersonId, default);
            if (rp != null)
            {
                rp.RegionId = m.RegionId;
                rp.PassageTime = m.PassageTime;
                rp.AccessPointId = m.AccessPointId;
                entities.Add(rp);
            }
            else
            {
                var e = AutoMapper.Map<RegionPersonLink>(m);
                entities.Add(e);
                Context.Attach(e);
                await Context.RegionPersonLinks.AddAsync(e, default);
            }
        }

        // Changes are collected before saving, while the entities still carry their pending
        // states. They are pushed to tracking only after the save succeeds.
        var cs = new List<Changes<object>>();
        cs.AddRange(Context.DetectChanges());
        var chs = cs.ToArray();

        try
        {
            await Context.SaveChangesAsync(token);
            await Tracking.Push(chs);
        }
        catch (Exception err) when (err is DbException or DbUpdateException)
        {
            // Any PostgresException inner error is reported as Duplicate. Other database failures
            // become InternalError.
            if (err.InnerException is PostgresException pex)
            {
                return new() { Success = ResultCode.Duplicate, ErrorMessage = pex.Message };
            }

            return new() { Success = ResultCode.InternalError, ErrorMessage = err.Message };
        }

        // The result maps the updated and added entities, not the input models.
        return new Result<RegionPersonLinkOutput[]>
        {
            Success = ResultCode.Success,
            Value = AutoMapper.Map<RegionPersonLinkOutput[]>(entities),
        };
    }

    /// <summary>
    /// Optional filters on person, region, access point and group are combined with AND.
    /// </summary>
    public override async ValueTask<ListResult<RegionPersonLinkOutput[]>> List(RegionPersonLinkFilterOptions filter, CancellationToken token)
    {
        var query = Context.RegionPersonLinks.AsNoTracking();

        if (filter.PersonId != null)
            query = query.Where(x => x.PersonId == filter.PersonId.Value);

        if (filter.RegionId != null)
            query = query.Where(x => x.RegionId == filter.RegionId.Value);

        if (!string.IsNullOrEmpty(filter.AccessPointId))
            query = query.Where(x => x.AccessPointId == filter.AccessPointId);

        query = query.WhereByColumn(filter.GroupFilter);

        // The count runs before includes and paging, so Count is the total number of matches and
        // not the page length.
        var size = query.Select(x => x.Id).Count();

        query = query.Include(x => x.Person);
        if (filter.Includes.IncludeDepartment)
            query = query.Include(x => x.Person.Department);
        if (filter.Includes.IncludeLevels)
            query = query.Include(x => x.Person.AccessLevels);
        if (filter.Includes.IncludeIdentifiers)
            query = query.Include(x => x.Person.Identifiers);
        if (filter.Includes.IncludePinCodes)
            query = query.Include(x => x.Person.PinCodes);
        if (filter.Includes.IncludeVehicles)
            query = query.Include(x => x.Person.Vehicles);
        if (filter.Includes.IncludeExtendedParams)
            query = query.Include(x => x.Person.ExtendedParams);
        if (filter.Includes.IncludePhoto)
            query = query.Include(x => x.Person.Photo);
        if (filter.Includes.IncludeThumbnail)
            query = query.Include(x => x.Person.Thumbnail);
        // Split query loads each included collection with a separate SQL statement instead of one
        // wide join.
        query = query.AsSplitQuery();

        query = query.Include(x => x.Region);

        // A page size of 0 means 100 rows. For example, offset 200 with size 0 returns rows
        // 200–299, but the response token still echoes PageSize 0.
        query = query.OrderBy(x => x.PassageTime)
            .Skip(filter.Token.PageOffset).Take(filter.Token.PageSize is 0 ? 100 : filter.Token.PageSize);
        await query.LoadAsync(token);

        return new()
        {
            ResponseToken = new()
            {
                Count = size,
                PageOffset = filter.Token.PageOffset,
                PageSize = filter.Token.PageSize,
            },
            Value = AutoMapper.Map<RegionPersonLinkOutput[]>(query),
        };
    }
}
