using Ixraren.Am;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;
using ixraren.interactions.am.module.models;
using ixraren.interactions.am.module.extensions;
using FluentValidation;
using Grpc.Core;
using Microsoft.Extensions.Logging;
using AutoMapper;
using Microsoft.Extensions.Options;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ixraren.interactions.am.module.interactors;
#pragma warning disable CS0436

/// <summary>
/// Turns repository results for access levels into Option responses carrying status codes for the
/// gRPC layer.
/// </summary>
public class LevelsInteractor
{
    private readonly ILogger _logger;
    private readonly IRepository<LevelOutput, LevelFilterOptions> _repository;
    private readonly IRepositoriesCollection _repositoriesCollection;
    private readonly IMapper _mapper;

    public LevelsInteractor(IMapper mapper, ILogger<LevelsInteractor> logger,
        IRepositoriesCollection repositoriesCollection)
    {
        _logger = logger;
        _repositoriesCollection = repositoriesCollection;
        // The level repository is taken once here; UpdateLevel fetches the access-point repository
        // from the same collection so both share its transaction.
        _repository = repositoriesCollection.GetRepository<LevelOutput, LevelFilterOptions>();
        _mapper = mapper;
    }

    /// <summary>
    /// Retrieves a level by its unique identifier.
    /// </summary>
    /// <param name="id">The unique identifier of the level to retrieve.</param>
    /// <param name="token">A cancellation token to observe while waiting for the task to complete.</param>
    /// <returns>An option containing the level if found, otherwise an indication of failure.</returns>
    internal async ValueTask<Option<AccessLevelDescriptor>> GetLevel(Guid id, CancellationToken token)
    {
        // The lookup passes a LevelOutput carrying only the Id, so the repository matches on that
        // key.
        var result = await _repository.Get(new LevelOutput { Id = id }, token);

        Option<AccessLevelDescriptor> res = result.Success switch
        {
            ResultCode.Ok => new Option<AccessLevelDescriptor>(
                true, 200, _mapper.Map<AccessLevelDescriptor>(result.Value), "", ""),
            ResultCode.NotFound => new Option<AccessLevelDescriptor>(
                false, 404, null, "", ""),
            ResultCode.Conflict => new Option<AccessLevelDescriptor>(
                false, 409, null, "", ""),
            _ => new Option<AccessLevelDescriptor>(
                false, 500, null, "", "")
        };
        return res;
    }

    /// <summary>
    /// Lists levels from the repository that match the given filter.
    /// </summary>
    /// <param name="filter">The filter and paging options for the listing.</param>
    /// <param name="token">A cancellation token to observe while waiting for the task to complete.</param>
    /// <returns>An option containing the list of levels if successful; otherwise, an error status code.</returns>
    internal async ValueTask<Option<ListLevelsResponse>> ListLevel(ListLevelsRequest filter,
        CancellationToken token)
    {
        var mapFilter = _mapper.Map<LevelFilterOptions>(filter);
        var result = await _repository.List(mapFilter, token);
        if (result.Success != ResultCode.Ok)
            return result.MakeResponse(default(ListLevelsResponse));
        
        var model = new ListLevelsResponse();
        // A failed listing returns its status code above with no model.
        model.Levels.AddRange(_mapper.Map<AccessLevelDescriptor[]>(result.Value));
        // Echoes the repository's paging back so the caller can ask for the next page; Size
        // carries the repository's Count.
        model.Token = new Ixraren.Am.PageToken
        {
            PageOffset = result.ResponseToken.PageOffset,
            PageSize = result.ResponseToken.PageSize,
            Size = result.ResponseToken.Count
        };

        var response = new Option<ListLevelsResponse> {Success = true, ResultCode = 200, Model = model };
        return response;
    }
    
    internal async ValueTask<Option<AccessLevelDescriptor[]>> UpdateLevel(UpdateLevelsRequest request,
        CancellationToken token)
    {
        using var transaction = await _repositoriesCollection.RunTransaction(token);
        
        var apRepo = _repositoriesCollection.GetRepository<AccessPointOutput, AccessPointFilterOptions>();
        // Deferred query: it is enumerated again by Any and by the mapper, and only packets
        // carrying a full AccessLevel update level fields; Guid-only packets change access points
        // alone.
        var lvlOutputs = request.AccessLevelsPackets
            .Where(x => x.ModelCase == UpdateLevelsRequest.Types.LevelUpdatePacket.ModelOneofCase.AccessLevel)
            .Select(x => x.AccessLevel);
        
        // Removals run before additions, so a packet that removes and re-adds the same access
        // point ends with that point present. A failed delete ends the update without committing.
        foreach ((var id, var packets) in request.AccessLevelsPackets.Select(x => (x.ModelCase == UpdateLevelsRequest.Types.LevelUpdatePacket.ModelOneofCase.Guid ? x.Guid : x.AccessLevel.Id, x.Removed)))
        {
            if (packets is { AccessPoints.Count: > 0 } collections)
            {
                var apOutRemove = _mapper.Map<AccessPointOutput[]>(collections.AccessPoints);
                var removed = await apRepo.Delete(token, apOutRemove);
                if (removed.Success != ResultCode.Ok)
                    return removed.MakeResponse(default(AccessLevelDescriptor[]));
            }
        }
        // Added points are stamped with their level's id before mapping, so each new access point
        // joins the level named by its packet's Guid or by its AccessLevel.Id.
        foreach ((var id, var packets) in request.AccessLevelsPackets.Select(x => (x.ModelCase == UpdateLevelsRequest.Types.LevelUpdatePacket.ModelOneofCase.Guid ? x.Guid : x.AccessLevel.Id, x.Added)))
        {
            if (packets is { AccessPoints.Count: > 0 } collections)
            {
                foreach (var descriptor in collections.AccessPoints)
                    descriptor.AccessLevelId = id;
                var apOutAdd = _mapper.Map<AccessPointOutput[]>(collections.AccessPoints);
                var added = await apRepo.Create(token, apOutAdd);
                if (added.Success != ResultCode.Ok)
                    return added.MakeResponse(default(AccessLevelDescriptor[]));
            }
        }
        
        // Stays default when no packet carries an AccessLevel, so Success is the enum's default
        // value and the switch below reports 200 with no levels once the access-point changes
        // are committed.
        Result<LevelOutput[]> result = default;
        
        if (lvlOutputs.Any())
        {
            var lvlOutAdd = _mapper.Map<LevelOutput[]>(lvlOutputs);
            result = await _repository.Update(token, lvlOutAdd);
            if (result.Success != ResultCode.Ok)
                return result.MakeResponse(default(AccessLevelDescriptor[]));
        }

        // Commit comes only after every repository call succeeded. If the method returns or an
        // exception escapes before this line, the using disposes the uncommitted transaction.
        await _repositoriesCollection.CommitTransaction(token);
        
        // Each ResultCode maps to an HTTP-style code: Ok 200, NotFound 404, Conflict 409, and any
        // other code 500. The model is null on every failure.
        Option<AccessLevelDescriptor[]> res = result.Success switch
        {
            ResultCode.Ok => new Option<AccessLevelDescriptor[]>(
                true, 200, _mapper.Map<AccessLevelDescriptor[]>(result.Value), "", ""),
            ResultCode.NotFound => new Option<AccessLevelDescriptor[]>(
                false, 404, null, "", ""),
            ResultCode.Conflict => new Option<AccessLevelDescriptor[]>(
                false, 409, null, "", ""),
            _ => new Option<AccessLevelDescriptor[]>(
                false, 500, null, "", "")
        };
        return res;
    }
    
    /// <summary>
    /// Deletes levels by their unique identifiers.
    /// </summary>
    /// <param name="ids">An array of unique identifiers of the levels to delete.</param>
    /// <param name="token">A cancellation token to observe while waiting for the task to complete.</param>
    /// <returns>An option indicating the success of the operation and the deleted levels.</returns>
    internal async ValueTask<Option<AccessLevelDescriptor[]>> DeleteLevel(Guid[] ids, CancellationToken token)
    {
        // An empty ids array gives an empty delete batch; the outcome then depends on the
        // repository's result code.
        LevelOutput[] lvlOuts = ids.Select(x => new LevelOutput { Id = x }).ToArray();  
        var result = await _repository.Delete(token, lvlOuts);
        
        Option<AccessLevelDescriptor[]> res = result.Success switch
        {
            ResultCode.Ok => new Option<AccessLevelDescriptor[]>(
                true, 200, _mapper.Map<AccessLevelDescriptor[]>(result.Value), "", ""),
            ResultCode.NotFound => new Option<AccessLevelDescriptor[]>(
                false, 404, null, "", ""),
            ResultCode.Conflict => new Option<AccessLevelDescriptor[]>(
                false, 409, null, "", ""),
            _ => new Option<AccessLevelDescriptor[]>(
                false, 500, null, "", "")
        };
        return res;
    }

    /// <summary>
    /// Creates a new level in the repository.
    /// </summary>
    /// <param name="level">The level to create.</param>
    /// <param name="token">A cancellation token to observe while waiting for the task to complete.</param>
    /// <returns>An option containing the created level if successful; otherwise, an error status code.</returns>
    internal async ValueTask<Option<AccessLevelDescriptor>> CreateLevel(AccessLevelDescriptor level,
        CancellationToken token)
    {
        // The repository takes a batch, so the single level is wrapped in a one-item array and
        // only the first returned item is mapped on success.
        var result = await _repository.Create(token, new [] { _mapper.Map<LevelOutput>(level) });
        
        Option<AccessLevelDescriptor> res = result.Success switch
        {
            ResultCode.Ok => new Option<AccessLevelDescriptor>(
                true, 200, _mapper.Map<AccessLevelDescriptor>(result.Value[0]), "", ""),
            ResultCode.NotFound => new Option<AccessLevelDescriptor>(
                false, 404, null, "", ""),
            ResultCode.Conflict => new Option<AccessLevelDescriptor>(
                false, 409, null, "", ""),
            _ => new Option<AccessLevelDescriptor>(
                false, 500, null, "", "")
        };
        
        return res;
    }
}
