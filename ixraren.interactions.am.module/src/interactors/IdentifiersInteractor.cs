/*
 * Offers create, read, list, stream, update and delete operations on identifiers, translating
 * between API messages and repository models with AutoMapper. The main repository is fetched once
 * from IRepositoriesCollection in the constructor. The same collection also supplies the
 * identifier-to-access-level link repository and the transaction calls. Repository ResultCodes
 * become Option results: Ok gives 200 with a mapped model, NotFound 404, Conflicted 409 and
 * anything else 500. UpdateIdentifier and CreateIdentifier run inside a transaction that is
 * committed explicitly and disposed by a using declaration.
 */
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;
using ixraren.interactions.am.module.models;
using ixraren.interactions.am.module.extensions;

using Ixraren.Am;

using AutoMapper;

namespace ixraren.interactions.am.module.interactors;

public class IdentifiersInteractor
{
    private readonly ILogger _logger;
    private readonly IRepository<IdentifierOutput, IdentifierFilterOptions> _repository;
    private readonly IRepositoriesCollection _repositoriesCollection;
    private readonly IMapper _mapper;

    public IdentifiersInteractor(IMapper mapper,
                                 ILogger<IdentifiersInteractor> logger,
                                 IRepositoriesCollection repositoriesCollection)
    {
        _logger = logger;
        _repositoriesCollection = repositoriesCollection;
        // Resolved once here and reused by every method, so the collection must be able to supply
        // this repository when the interactor is constructed.
        _repository = _repositoriesCollection.GetRepository<IdentifierOutput, IdentifierFilterOptions>();
        _mapper = mapper;
    }

    internal async ValueTask<Option<IdentifierDescriptor>> GetIdentifier(Guid id, CancellationToken token)
    {
        // The lookup key is an IdentifierOutput that carries only the Id, and its other fields
        // keep their defaults.
        ValueTask<Result<IdentifierOutput>> query = _repository.Get(new IdentifierOutput(){Id = id},
                                                                    token);

        Result<IdentifierOutput> result = await query;
        // Only the Ok branch maps result.Value; the failure branches return no model, just the
        // flag and status code.
        return result.Success switch
               {
                   ResultCode.Ok => new Option<IdentifierDescriptor>(true, 200,
                                                                     _mapper.Map<IdentifierDescriptor>(
                                                                      result.Value)),
                   ResultCode.NotFound => new Option<IdentifierDescriptor>(false, 404),
                   ResultCode.Conflicted => new Option<IdentifierDescriptor>(false, 409),
                   _ => new Option<IdentifierDescriptor>(false, 500)
               };
    }

    internal async ValueTask<Option<ListIdentifiersResponse>> ListIdentifier(ListIdentifiersRequest filter, CancellationToken token)
    {
        // The request's filter fields reach the repository only through this AutoMapper mapping
        // into IdentifierFilterOptions.
        IdentifierFilterOptions options = _mapper.Map<IdentifierFilterOptions>(filter);
        ListResult<IdentifierOutput[]> result = await _repository.List(options, token);
        ListIdentifiersResponse response = new ListIdentifiersResponse();
        response.Identifiers.AddRange(_mapper.Map<IdentifierDescriptor[]>(result.Value));
        // Size is taken from the repository's Count, while PageOffset and PageSize are copied from
        // the same response token.
        response.Token = new Ixraren.Am.PageToken() { PageOffset = result.ResponseToken.PageOffset, PageSize = result.ResponseToken.PageSize, Size = result.ResponseToken.Count };
        // Success and 200 are set without reading a result code, so the response holds whatever
        // result.Value and its token contain.
        return new Option<ListIdentifiersResponse>() { Success = true, ResultCode = 200, Model = response };
    }

    /// <summary>
    /// Each repository page becomes one stream message with its own PageToken.
    /// </summary>
    internal async IAsyncEnumerable<Option<StreamIdentifiersResponse>> StreamIdentifiers(StreamIdentifiersRequest filter, [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken token)
    {
        // The token also reaches StreamData through EnumeratorCancellation, so a token supplied
        // with WithCancellation by the consumer is combined with the argument.
        await foreach (ListResult<IdentifierOutput[]> page in _repository.StreamData(_mapper.Map<ListFilter<IdentifierFilterOptions>>(filter), token))
        {
            StreamIdentifiersResponse response = new StreamIdentifiersResponse();
            response.Identifiers.AddRange(_mapper.Map<IdentifierDescriptor[]>(page.Value));
            response.Token = new Ixraren.Am.PageToken() { PageOffset = page.ResponseToken.PageOffset, PageSize = page.ResponseToken.PageSize, Size = page.ResponseToken.Count };
            // Every page yields Success with 200, including a page whose Value is empty.
            yield return new Option<StreamIdentifiersResponse>() { Success = true, ResultCode = 200, Model = response };
        }
    }

    internal async ValueTask<Option<IdentifierDescriptor[]>> UpdateIdentifier(UpdateIdentifiersRequest request, CancellationToken token)
    {
        using IDisposable? transaction = await _repositoriesCollection.RunTransaction(token);
        // Link repository for identifier and access-level pairs, taken from the same collection
        // that opened the transaction.
        IRepository<IdentifierLevelOutput, BindingFilterOutput> identifierLevelRepo = _repositoriesCollection.GetRepository<IdentifierLevelOutput, BindingFilterOutput>();
        // Packets whose oneof holds a full identifier; only these have their fields updated after
        // the link changes.
        IEnumerable<IdentifierDescriptorNoLinks> idOutputs = request.IdentifierPackets.Where(x => x.ModelCase == UpdateIdentifiersRequest.Types.IdentifierUpdatePacket.ModelOneofCase.Identifier).Select(x => x.Identifier);
        IEnumerable<string> guids = request.IdentifierPackets.Where(x => x.ModelCase == UpdateIdentifiersRequest.Types.IdentifierUpdatePacket.ModelOneofCase.Guid).Select(x => x.Guid);

        // Each packet's key is its Guid string or its identifier's Id, depending on the oneof
        // case, and all additions are handled before any removal.
        foreach ((string id, UpdateIdentifiersRequest.Types.IdentifierCollections? added) in request.IdentifierPackets.Select(x => (x.ModelCase == UpdateIdentifiersRequest.Types.IdentifierUpdatePacket.ModelOneofCase.Guid ? x.Guid : x.Identifier.Id,
                                                                                                                                   x.Added)))
        {
            // Packets without an Added collection or with no AccessLevels in it are skipped.
            if (added is not { AccessLevels.Count: > 0 })
                continue;

            // Example: a packet for id A whose Added holds levels L1 and L2 creates the pairs (A,
            // L1) and (A, L2). Guid.Parse throws FormatException on a malformed string, and the
            // exception leaves the transaction uncommitted.
            IdentifierLevelOutput[] entities = added.AccessLevels.Select(x => new IdentifierLevelOutput(Guid.Parse(id), Guid.Parse(x.Id))).ToArray();
            Result<IdentifierLevelOutput[]> created = await identifierLevelRepo.Create(token, entities);
            // Returning here disposes the transaction through the using declaration without a
            // commit, so link creations from earlier packets are not committed either.
            if (created.Success != ResultCode.Ok)
                return created.MakeResponse(default(IdentifierDescriptor[]));
        }

        // Removals run after all additions, so a pair listed in both Added and Removed is first
        // created and then deleted.
        foreach ((string id, UpdateIdentifiersRequest.Types.IdentifierCollections? removed) in request.IdentifierPackets.Select(x => (x.ModelCase == UpdateIdentifiersRequest.Types.IdentifierUpdatePacket.ModelOneofCase.Guid ? x.Guid : x.Identifier.Id,
                                                                                                                                     x.Removed)))
        {
            if (removed is not { AccessLevels.Count: > 0 })
                continue;

            IdentifierLevelOutput[] entities = removed.AccessLevels.Select(x => new IdentifierLevelOutput(Guid.Parse(id), Guid.Parse(x.Id))).ToArray();
            // Same early exit as for additions: a failed delete returns its mapped code and leaves
            // every link change in this request uncommitted.
            Result<IdentifierLevelOutput[]> deleted = await identifierLevelRepo.Delete(token, entities);
            if (deleted.Success != ResultCode.Ok)
                return deleted.MakeResponse(default(IdentifierDescriptor[]));
        }

        // Stays default when no packet carries a full identifier. Its code is then Ok, so the link
        // changes are committed and the mapping below answers 200.
        Result<IdentifierOutput[]> result = default;
        if (idOutputs.Any()) {
            // Descriptors without links map to repository models here; their access-level links
            // were already handled by the two loops.
            IdentifierOutput[] entities = _mapper.Map<IdentifierOutput[]>(idOutputs);
            result = await _repository.Update(token, entities);
        }

        // Link changes are committed only with a successful field update; on NotFound or
        // Conflicted the transaction is disposed uncommitted.
        if (result.Success == ResultCode.Ok)
            await _repositoriesCollection.CommitTransaction(token);

        // On Ok the returned descriptors are the models produced by the field update, not the link
        // rows.
        return result.Success switch
               {
                   ResultCode.Ok => new Option<IdentifierDescriptor[]>(true, 200, _mapper.Map<IdentifierDescriptor[]>(result.Value)),
                   ResultCode.NotFound => new Option<IdentifierDescriptor[]>(false, 404),
                   ResultCode.Conflicted => new Option<IdentifierDescriptor[]>(false, 409),
                   _ => new Option<IdentifierDescriptor[]>(false, 500)
               };
    }

    internal async ValueTask<Option<IdentifierDescriptor[]>> DeleteIdentifier(Guid[] ids, CancellationToken token)
    {
        // Delete keys are IdentifierOutput objects that carry only the Id. No transaction is
        // opened, so the whole delete is this single repository call.
        IdentifierOutput[] entities = ids.Select(x => new IdentifierOutput() { Id = x }).ToArray();
        Result<IdentifierOutput[]> result = await _repository.Delete(token, entities);
        return result.Success switch
               {
                   ResultCode.Ok => new Option<IdentifierDescriptor[]>(true, 200, _mapper.Map<IdentifierDescriptor[]>(result.Value)),
                   ResultCode.NotFound => new Option<IdentifierDescriptor[]>(false, 404),
                   ResultCode.Conflicted => new Option<IdentifierDescriptor[]>(false, 409),
                   _ => new Option<IdentifierDescriptor[]>(false, 500)
               };
    }

    internal async ValueTask<Option<IdentifierDescriptor>> CreateIdentifier(IdentifierDescriptor identifier, CancellationToken token)
    {
        using IDisposable? transaction = await _repositoriesCollection.RunTransaction(token);
        // The descriptor goes in as a one-element array, so Create's result is expected to hold
        // that one entity.
        Result<IdentifierOutput[]> updateResult = await _repository.Create(token, [_mapper.Map<IdentifierOutput>(identifier)]);
        // The commit runs right after Create, before its ResultCode is inspected, so it does not
        // depend on the create succeeding.
        await _repositoriesCollection.CommitTransaction(token);
        return updateResult.Success switch
               {
                   ResultCode.Ok => new Option<IdentifierDescriptor>(true, 200,
                                                                     _mapper.Map<IdentifierDescriptor>(
                                                                      updateResult.Value[0])),
                   ResultCode.NotFound => new Option<IdentifierDescriptor>(false, 404),
                   ResultCode.Conflicted => new Option<IdentifierDescriptor>(false, 409),
                   _ => new Option<IdentifierDescriptor>(false, 500)
               };
    }
}
