/*
 * Saves a batch of passages as log rows, then records each person's latest region from those
 * passages. The log rows are created and committed first, and the person-region links are written
 * afterwards. Any failure along the way sets one error flag. That flag becomes both the response's
 * HasErrors and the returned Option's Success. The created log ids are returned only when the log
 * creation itself succeeded.
 */
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;
using ixraren.interactions.am.module.models;
using AutoMapper;
using Microsoft.Extensions.Logging;

namespace ixraren.interactions.am.module.interactors;

public class PersonPassagesInteractor
{
    private readonly IMapper _mapper;
    private readonly ILogger _logger;
    private readonly IRepository<RegionOutput, RegionFilterOptions> _repository;
    private readonly IRepositoriesCollection _repositoriesCollection;

    public PersonPassagesInteractor(ILogger<RegionInteractor> logger, 
        IRepositoriesCollection repositoriesCollection, IMapper mapper)
    {
        _logger = logger;
        _repository = repositoriesCollection.GetRepository<RegionOutput, RegionFilterOptions>();
        _repositoriesCollection = repositoriesCollection;
        _mapper = mapper;
    }

    internal async ValueTask<Option<Ixraren.Am.Internal.PassageResponse>> Pass(Ixraren.Am.Internal.PassageRequest request, CancellationToken token)
    {
        using var transaction = await _repositoriesCollection.RunTransaction(token);

        var hasError = false;
        var passageLogRepository = _repositoriesCollection.GetRepository<PassageLogOutput, PassageLogFilterOptions>();
        var regionPersonLinkRepository = _repositoriesCollection.GetRepository<RegionPersonLinkOutput, RegionPersonLinkFilterOptions>();

        var logResult = await passageLogRepository.Create(token, _mapper.Map<PassageLogOutput[]>(request.Passages));
        // Fewer created rows than submitted passages counts as an error, but the rows that were
        // created are still committed.
        if (logResult.Value.Length != request.Passages.Count)
        {
            hasError = true;
        }
        // The log rows are committed before any link is written.
        await _repositoriesCollection.CommitTransaction(token);

        var emptyId = Guid.Empty.ToString();
        var regionPersonLinks = Enumerable.Empty<RegionPersonLinkOutput>();
        
        // Passages with an empty or all-zero region id are ignored. The rest are grouped per
        // person, so each person gets at most one link.
        foreach (var group in request.Passages.Where(x => x.RegionPassInId != "" && x.RegionPassInId != emptyId).GroupBy(x => x.PersonId))
        {
            // Sorting ascending and reversing puts the latest PassageTime first: for passages at
            // 10:00 and 10:05, only the 10:05 one is kept.
            var lastPass = group.OrderBy(x => x.PassageTime).Reverse().FirstOrDefault();
            if (lastPass == null) continue;
            // An unparsable region or person id flags an error and skips only that person.
            if (!Guid.TryParse(lastPass.RegionPassInId, out var regionId) || !Guid.TryParse(lastPass.PersonId, out var personId))
            {
                hasError = true;
                _logger.LogWarning("Driver sent incorrect id region: {RegionPassInId}, person: {PersonId}",
                    lastPass.RegionPassInId, lastPass.PersonId);
            
                continue;
            }
            regionPersonLinks = regionPersonLinks.Append(new RegionPersonLinkOutput()
            {
                RegionId = regionId,
                PersonId = personId,
                AccessPointId = lastPass.AccessPointId,
                PassageTime = lastPass.PassageTime.ToDateTime(),
            });
        }

        // Each link is written in its own call, so one that fails leaves the ones before it in
        // place. A failed result or an exception sets the error flag; the exception is logged.
        try
        {
            foreach (var x in regionPersonLinks)
                if ((await regionPersonLinkRepository.Update(token, [x])).Success != ResultCode.Success)
                    hasError = true;
        }
        catch (Exception e)
        {
            hasError = true;
            _logger.LogError(e, e.Message);
        }
        
        var result = new Ixraren.Am.Internal.PassageResponse();
        // If log creation failed, Uuids stays empty.
        if (logResult.Success.Equals(ResultCode.Success))
        {
            result.Uuids.AddRange(logResult.Value.Select(x => x.Id.ToString()));
        }
        
        result.HasErrors = hasError;

        // The response is returned even when hasError is set, so the caller gets the ids and
        // HasErrors alongside Success.
        return new Option<Ixraren.Am.Internal.PassageResponse>()
        {
            Success = !hasError,
            Model = result
        };
    }
}
