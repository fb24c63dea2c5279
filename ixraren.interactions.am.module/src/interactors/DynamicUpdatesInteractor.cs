/*
 * Turns a page request for tracked changes into a ListUpdatesResponse, looked up either by a date
 * range or by a single Guid. Both overloads build a ChangesRequest that carries the page size and
 * the include and exclude lists, then await ITrackingRepository.GetUpdates. They map the returned
 * changes to Update messages with AutoMapper and copy the requested and actual page sizes into the
 * response token. No paging state is held between calls, so each call builds its request from its
 * arguments alone.
 */
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;

using Ixraren.Am.Dynamic;

using AutoMapper;

namespace ixraren.interactions.am.module.interactors;

public class DynamicUpdatesInteractor
{
    private readonly ILogger _logger;
    private readonly ITrackingRepository _trackingRepository;
    private readonly IMapper _mapper;

    public DynamicUpdatesInteractor(ILogger<DynamicUpdatesInteractor> logger,
                                    ITrackingRepository trackingRepository,
                                    IMapper mapper)
    {
        _logger = logger;
        _trackingRepository = trackingRepository;
        _mapper = mapper;
    }

    /// <summary>
    /// Date-range overload: startedAt and endedAt go into a DateRange unchanged, and size becomes
    /// the requested page size in the ChangesToken.
    /// </summary>
    internal async ValueTask<ListUpdatesResponse> ListUpdates(int size, DateTime startedAt, DateTime endedAt, string[] includes, string[] excludes,
                                                              CancellationToken token)
    {
        ChangesResponse changes = await _trackingRepository.GetUpdates(new ChangesRequest<DateRange>()
        {
            Request = new DateRange(startedAt, endedAt), Token = new ChangesToken() { PageSize = size },
            Includes = includes,
            Excludes = excludes
        }, token);

        ListUpdatesResponse response = new ListUpdatesResponse();
        response.Updates.AddRange(_mapper.Map<ListUpdatesResponse.Types.Update[]>(changes.Changes));
        // Both sizes come straight from the repository's token, so the caller can compare how many
        // changes were asked for with how many came back.
        response.Token = new ResponseChangesToken(){ActualSize = changes.ResponseToken.ActualSize, RequestedSize = changes.ResponseToken.RequestedSize};
        return response;
    }

    /// <summary>
    /// Same flow as the date-range overload, but the repository request is keyed by one Guid
    /// instead of a DateRange.
    /// </summary>
    internal async ValueTask<ListUpdatesResponse> ListUpdates(int size, Guid guid, string[] includes, string[] excludes,
                                                              CancellationToken token)
    {
        ChangesResponse changes = await _trackingRepository.GetUpdates(new ChangesRequest<Guid>()
        {
            Request = guid, Token = new ChangesToken() { PageSize = size },
            Includes = includes,
            Excludes = excludes
        }, token);

        ListUpdatesResponse response = new ListUpdatesResponse();
        response.Updates.AddRange(_mapper.Map<ListUpdatesResponse.Types.Update[]>(changes.Changes));
        response.Token = new ResponseChangesToken(){ActualSize = changes.ResponseToken.ActualSize, RequestedSize = changes.ResponseToken.RequestedSize};
        return response;
    }
}
