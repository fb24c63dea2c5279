/*
 * Handles region requests: it reads, lists, creates, updates and deletes regions through the
 * region repository, and queries region-person links through a second repository fetched from the
 * shared collection on each call. Get, update, delete and create turn the repository ResultCode
 * into an HTTP-style status (Ok 200, NotFound 404, Duplicated 409, anything else 500). The link
 * queries instead keep the success flag true and report 404 when the query fails or returns no
 * rows. Create and update run inside a transaction that is opened and committed on the collection.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using ixraren.data.am.module.models;
using ixraren.interactions.am.module.extensions;
using ixraren.interactions.am.module.models;
using ixraren.data.am.module.repositories.interfaces;
using Ixraren.Am;
using Google.Protobuf.WellKnownTypes;


namespace ixraren.interactions.am.module.interactors;


/// <summary>
/// Interactor for Region
/// </summary>
public class RegionInteractor
{

    #region Props

    readonly ILogger _logger;
    readonly IRepository<RegionOutput, RegionFilterOptions> _repository;
    /// <summary>
    /// This is kept alongside the region repository because transactions and the region-person link
    /// repository are obtained from it on each call.
    /// </summary>
    readonly IRepositoriesCollection _repositoriesCollection;
    readonly IMapper _mapper;

    #endregion

    #region Ctor

    public RegionInteractor(ILogger<RegionInteractor> logger,
                            IRepositoriesCollection repositoriesCollection,
                            IMapper mapper)
    {
        _logger = logger;
        _repository = repositoriesCollection.GetRepository<RegionOutput, RegionFilterOptions>();
        _repositoriesCollection = repositoriesCollection;
        _mapper = mapper;
    }

    #endregion

    #region Commands

    /// <summary>
    /// Получение региона по его идентификатору
    /// </summary>
    /// <param name="id"></param>
    /// <param name="token"></param>
    /// <returns></returns>
    internal async ValueTask<Option<RegionDescriptor>> GetRegion(Guid id, CancellationToken token)
    {
        // A RegionOutput with only Id set serves as the lookup key passed to Get.
        var result = await _repository.Get(new RegionOutput(){Id = id}, token);
        // Only the Ok branch maps a descriptor; every other code returns a null value with the
        // success flag false.
        return result.Success switch
        {
            ResultCode.Ok => new (true, 200, _mapper.Map<RegionDescriptor>(result.Value)),
            ResultCode.NotFound => new (false, 404, null),
            ResultCode.Duplicated => new (false, 409, null),
            _ => new (false, 500, null)
        };
    }

    /// <summary>
    /// Получение списка регионов
    /// </summary>
    /// <param name="filter"></param>
    /// <param name="token"></param>
    /// <returns></returns>
    internal async ValueTask<Option<ListRegionsResponse>> ListRegions(RegionFilterOptions filter, CancellationToken token)
    {
        // The filter is passed to the repository as received, with no mapping step.
        var result = await _repository.List(filter, token);
        var response = new ListRegionsResponse();
        response.Regions.AddRange(_mapper.Map<RegionDescriptor[]>(result.Value));
        response.Token = new()
                         {
                             PageOffset = result.ResponseToken.PageOffset,
                             PageSize = result.ResponseToken.PageSize,
                             Size = result.ResponseToken.Count
                         };
        // Returns 200 with whatever page the repository produced; result.Success is not consulted
        // here, so the response is built from result.Value and its token in every case.
        return new(true, 200, response);
    }

    /// <summary>
    /// Изменение регионов
    /// </summary>
    /// <param name="regions"></param>
    /// <param name="token"></param>
    /// <returns></returns>
    internal async ValueTask<Option<RegionDescriptor[]>> UpdateRegions(RegionOutput[] regions, CancellationToken token)
    {
        // The using declaration disposes the transaction when the method ends. Commit is called
        // after the update returns, whatever result code it carried, and that code is mapped to a
        // status only afterwards.
        using var transaction = await _repositoriesCollection.RunTransaction(token);
        var result = await _repository.Update(token, regions);
        await _repositoriesCollection.CommitTransaction(token);

        return result.Success switch
        {
            ResultCode.Ok => new (true, 200, _mapper.Map<RegionDescriptor[]>(result.Value)),
            ResultCode.NotFound => new (false, 404, null),
            ResultCode.Duplicated => new (false, 409, null),
            _ => new (false, 500, null)
        };
    }

    /// <summary>
    /// Удаление регионов
    /// </summary>
    /// <param name="ids"></param>
    /// <param name="token"></param>
    /// <returns></returns>
    internal async ValueTask<Option<RegionDescriptor[]>> DeleteRegions(Guid[] ids, CancellationToken token)
    {
        // Each id becomes a RegionOutput that carries only that Id; e.g. two ids produce a
        // two-element array, and an empty array is passed on as empty.
        var request = ids.Select(x => new RegionOutput() { Id = x }).ToArray();
        var result = await _repository.Delete(token, request);
        return result.Success switch
        {
            ResultCode.Ok => new (true, 200, _mapper.Map<RegionDescriptor[]>(result.Value)),
            ResultCode.NotFound => new (false, 404, null),
            ResultCode.Duplicated => new (false, 409, null),
            _ => new (false, 500, null)
        };
    }

    /// <summary>
    /// Создание региона
    /// </summary>
    /// <param name="region"></param>
    /// <param name="token"></param>
    /// <returns></returns>
    internal async ValueTask<Option<RegionDescriptor>> CreateRegion(RegionOutput region, CancellationToken token)
    {
        using var transaction = await _repositoriesCollection.RunTransaction(token);
        // The region is wrapped in a one-element array, so on Ok the created region is read back
        // as result.Value[0].
        var result = await _repository.Create(token, [region]);
        await _repositoriesCollection.CommitTransaction(token);
        return result.Success switch
        {
            ResultCode.Ok => new (true, 200, _mapper.Map<RegionDescriptor>(result.Value[0])),
            ResultCode.NotFound => new (false, 404, null),
            ResultCode.Duplicated => new (false, 409, null),
            _ => new (false, 500, null)
        };
    }

    /// <summary>
    /// Получение региона, в котором находится человек
    /// </summary>
    /// <param name="request"></param>
    /// <param name="token"></param>
    /// <returns></returns>
    internal async ValueTask<Option<GetPersonRegionResponse>> GetPersonRegion(GetPersonRegionRequest request, CancellationToken token)
    {
        var repository = _repositoriesCollection.GetRepository<RegionPersonLinkOutput, RegionPersonLinkFilterOptions>();
        // Asks for a single link (offset 0, size 1) for the person, so at most the first matching
        // link's region is returned. Guid.Parse throws FormatException if PersonId is not a valid
        // GUID.
        var result = await repository.List(new ()
                                           { 
                                               PersonId = Guid.Parse(request.PersonId),
                                               Token = new () { PageOffset = 0, PageSize = 1 }
                                           }, token);

        // A failed query and an empty one both give 404, with success still true and a placeholder
        // region whose Id is the string form of Guid.Empty. Callers must therefore check the
        // status, not only the flag.
        if (result.Success != ResultCode.Ok || result.Value.Length == 0)
            return new (true, 404, new GetPersonRegionResponse() { Region = new () { Id = Guid.Empty.ToString() } });
        return new (true, 200, new GetPersonRegionResponse() { Region = _mapper.Map<RegionDescriptor>(result.Value[0].Region) });
    }

    internal async ValueTask<Option<ListPeopleInRegionExResponse>> ListPeopleInRegionEx(ListPeopleInRegionRequest request,
                                                                                        CancellationToken token)
    {
        var repository = _repositoriesCollection.GetRepository<RegionPersonLinkOutput, RegionPersonLinkFilterOptions>();
        // The request is mapped to the link filter by AutoMapper, so which fields restrict the
        // query depends on the mapping configuration.
        var result = await repository.List(_mapper.Map<RegionPersonLinkFilterOptions>(request), token);
        // The page token is built before the result is checked, so the 404 response still reports
        // the repository's offset, size and count.
        var response = new ListPeopleInRegionExResponse()
                       {
                           Token = new()
                                   {
                                       PageOffset = result.ResponseToken.PageOffset,
                                       PageSize = result.ResponseToken.PageSize,
                                       Size = result.ResponseToken.Count
                                   }
                       };

        if (result.Success != ResultCode.Ok || result.Value.Length == 0)
            return new(true, 404, response);

        // Links with no loaded Person are skipped, so People can be shorter than the page; e.g.
        // three links with one null Person yield two descriptors, while Size still reports the
        // repository count.
        var people = result.Value.Where(x => x.Person != null)
                           .Select(x => _mapper.Map<PersonDescriptor>(x.Person)).ToArray();
        response.People.AddRange(people);
        return new(true, 200, response);
    }

    internal async ValueTask<Option<ListPeopleInRegionResponse>> ListPeopleInRegion(ListPeopleInRegionRequest request,
                                                                                     CancellationToken token)
    {
        var repository = _repositoriesCollection.GetRepository<RegionPersonLinkOutput, RegionPersonLinkFilterOptions>();
        // Uses the same request mapping as ListPeopleInRegionEx but returns only person ids, so no
        // Person data is needed on the links.
        var result = await repository.List(_mapper.Map<RegionPersonLinkFilterOptions>(request), token);

        if (result.Success != ResultCode.Ok || result.Value.Length == 0)
            return new(true, 404, new ListPeopleInRegionResponse()
                                  {
                                      Token = new()
                                              {
                                                  PageOffset = result.ResponseToken.PageOffset,
                                                  PageSize = result.ResponseToken.PageSize,
                                                  Size = result.ResponseToken.Count
                                              }
                                  });

        var response = new ListPeopleInRegionResponse()
                       {
                           Token = new()
                           {
                               PageOffset = result.ResponseToken.PageOffset,
                               PageSize = result.ResponseToken.PageSize,
                               Size = result.ResponseToken.Count
                           }
                       };
        // Ids are taken from each link's PersonId, so a person who appears in several links of the
        // page appears once per link.
        response.PersonIds.AddRange(result.Value.Select(x => x.PersonId.ToString()));
        return new(true, 200, response);
    }

    internal async ValueTask<Option<ListPeopleRegionResponse>> ListPeopleRegion(ListPeopleRegionRequest request,
                                                                                 CancellationToken token)
    {
        var repository = _repositoriesCollection.GetRepository<RegionPersonLinkOutput, RegionPersonLinkFilterOptions>();
        // Only the page token is set on the filter, mapped from the request's token; no person or
        // region constraint is given.
        var result = await repository.List(new ()
                                           {
                                               Token = _mapper.Map<ixraren.data.am.module.models.PageToken>(request.Token)
                                           }, token);

        if (result.Success != ResultCode.Ok || result.Value.Length == 0)
            return new(true, 404, new ListPeopleRegionResponse()
                                  {
                                      Token = new()
                                              {
                                                  PageOffset = result.ResponseToken.PageOffset,
                                                  PageSize = result.ResponseToken.PageSize,
                                                  Size = result.ResponseToken.Count
                                              }
                                  });

        var response = new ListPeopleRegionResponse()
                       {
                           Token = new()
                           {
                               PageOffset = result.ResponseToken.PageOffset,
                               PageSize = result.ResponseToken.PageSize,
                               Size = result.ResponseToken.Count
                           }
                       };
        // Each link is copied field by field into the protobuf message: Guids become strings,
        // AccessPointId is passed through and PassageTime is converted to a protobuf Timestamp.
        response.PersonRegionLinks.AddRange(result.Value.Select(x => new Ixraren.Am.RegionPersonLink()
                                                                     {
                                                                         Id = x.Id.ToString(),
                                                                         PersonId = x.PersonId.ToString(),
                                                                         AccessPointId = x.AccessPointId,
                                                                         RegionId = x.RegionId.ToString(),
                                                                         PassageTime = x.PassageTime.ToTimestamp()
                                                                     }));
        return new(true, 200, response);
    }

    #endregion
}
