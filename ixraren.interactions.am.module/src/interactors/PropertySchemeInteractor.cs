/*
 * Serves property scheme requests for a given entry type. It maps request messages into repository
 * filters or outputs with AutoMapper, calls the one property-scheme repository resolved at
 * construction, and maps the rows back into descriptor messages. Both operations pass the
 * repository result and the built response to MakeResponse to produce the returned Option.
 */
using AutoMapper;
using Ixraren.Am;
using ixraren.data.am.module.models;
using ixraren.interactions.am.module.extensions;
using ixraren.interactions.am.module.models;
using ixraren.data.am.module.repositories.interfaces;
using Microsoft.Extensions.Logging;


namespace ixraren.interactions.am.module.interactors;


/// <summary>
/// Interactor for Property scheme
/// </summary>
public class PropertySchemeInteractor
{
    #region Props

    readonly IMapper _mapper;
    readonly ILogger _logger;
    readonly IRepository<PropertySchemeOutput, PropertySchemeFilterOptions> _repository;

    #endregion

    #region Ctor

    public PropertySchemeInteractor(IMapper mapper,
                                    ILogger<PropertySchemeInteractor> logger,
                                    IRepositoriesCollection repositoriesCollection)
    {
        _mapper = mapper;
        _logger = logger;
        // The repository is resolved once here and reused by every call, so the collection must be
        // able to supply the property-scheme repository when the interactor is built.
        _repository = repositoriesCollection.GetRepository<PropertySchemeOutput, PropertySchemeFilterOptions>();
    }

    #endregion

    #region Commands

    /// <summary>
    /// Get list of properties
    /// </summary>
    /// <param name="request"></param>
    /// <param name="entryType"></param>
    /// <param name="token"></param>
    /// <returns></returns>
    internal async ValueTask<Option<ListPropertySchemeResponse>> ListPropertySchemes(ListPropertySchemeRequest request,
                                                                                     PropertyEntryTypes entryType,
                                                                                     CancellationToken token)
    {
        var filter = _mapper.Map<PropertySchemeFilterOptions>(request);
        // This is assigned after mapping, so the entryType argument overrides anything the mapper
        // set from the request.
        filter.EntryType = entryType;
        var result = await _repository.List(filter, token);
        var response = new ListPropertySchemeResponse();
        response.Properties.AddRange(_mapper.Map<PropertyDescriptor[]>(result.Value));
        // The page echoed back comes from the repository's response token, with its Count reported
        // as Size; e.g. offset 20, page size 10 and count 57 give a token of 20, 10, 57.
        response.Token = new() 
                         { 
                             PageOffset = result.ResponseToken.PageOffset,
                             PageSize = result.ResponseToken.PageSize,
                             Size = result.ResponseToken.Count
                         };
        return result.MakeResponse(response);
    }

    /// <summary>
    /// Creates new properties, update identical
    /// </summary>
    /// <param name="request"></param>
    /// <param name="entryType"></param>
    /// <param name="token"></param>
    /// <returns></returns>
    internal async ValueTask<Option<UpdatePropertySchemeResponse>> UpsertPropertyScheme(UpdatePropertySchemeRequest request,
                                                                                        PropertyEntryTypes entryType,
                                                                                        CancellationToken token)
    {
        // entryType is handed to AutoMapper as the per-call State rather than assigned to the
        // outputs, so it reaches them only through mapping configuration that reads that state.
        var result = await _repository.Update(token, 
                                              _mapper.Map<PropertySchemeOutput[]>(request.Properties, x => x.State = entryType));
        var response = new UpdatePropertySchemeResponse();
        response.Properties.AddRange(_mapper.Map<PropertyDescriptor[]>(result.Value));
        return result.MakeResponse(response);
    }

    #endregion
}
