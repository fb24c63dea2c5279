/*
 * Serves a paged change feed over gRPC. ListUpdates reads the page size, an optional include or
 * exclude model filter, and either a Uuid or a date range from the request. It passes them to
 * DynamicUpdatesInteractor and returns that response unchanged.
 */
using Ixraren.Am.Dynamic;
using ixraren.interactions.am.module.interactors;
using Grpc.Core;
using Microsoft.AspNetCore.Authorization;

namespace ixraren.interactions.am.module.handlers.grpc;

public class DynamicService: DataUpdates.DataUpdatesBase
{
    private readonly DynamicUpdatesInteractor _dynamicUpdates;
    private readonly ILogger _logger;
    
    public DynamicService(ILogger<DynamicService> logger, DynamicUpdatesInteractor dynamicUpdates)
    {
        _dynamicUpdates = dynamicUpdates;
        _logger = logger;
    }
    
    [Authorize(Policy = "Read")]
    public override async Task<ListUpdatesResponse> ListUpdates(ListUpdatesRequest request, ServerCallContext context)
    {
        // Only a missing Token falls back to 30. A present token's PageSize is passed as is, so a
        // token holding PageSize 0 passes 0.
        var pageSize = request.Token?.PageSize ?? 30;

        string[]? includedModels = null;
        string[]? excludedModels = null;
        
        // The oneof allows at most one filter. With neither set, both arrays stay null and the
        // interactor gets no model filter.
        switch (request.ModelFilterCase)
        {
            case ListUpdatesRequest.ModelFilterOneofCase.Include:
                // Select plus ToArray copies the repeated field into a plain string array for the
                // interactor.
                includedModels = (request.Include.Models ?? new()).Select(x => x).ToArray();
                break;
            case ListUpdatesRequest.ModelFilterOneofCase.Exclude:
                excludedModels = (request.Exclude.Models ?? new()).Select(x => x).ToArray();
                break;
        }

        ListUpdatesResponse result;
        switch (request.TypeCase)
        {
            case ListUpdatesRequest.TypeOneofCase.Uuid:
                result = await _dynamicUpdates.ListUpdates(pageSize, Guid.Parse(request.Uuid), includedModels, excludedModels, context.CancellationToken);
                break;
            case ListUpdatesRequest.TypeOneofCase.DateRange:
                result = await _dynamicUpdates.ListUpdates(pageSize,
                    request.DateRange.StartedAt.ToDateTime(), request.DateRange.EndedAt.ToDateTime(),
                    includedModels, excludedModels,
                    context.CancellationToken);
                break;
            // With neither Uuid nor DateRange set, an empty response is returned without calling
            // the interactor.
            default:
                result = new();
                break;
        }
        
        return result;
    }

}
