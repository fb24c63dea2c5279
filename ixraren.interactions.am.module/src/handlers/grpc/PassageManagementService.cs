/*
 * Serves the single Pass call under the Write policy by handing the request and the call's
 * cancellation token to PersonPassagesInteractor, then returning its model as the response.
 */
using ixraren.interactions.am.module.interactors;
using Ixraren.Am.Internal;
using Microsoft.AspNetCore.Authorization;

using Grpc.Core;

namespace ixraren.interactions.am.module.handlers.grpc;

public class PassageManagementService : Passage.PassageBase
{
    private readonly ILogger _logger;
    private readonly PersonPassagesInteractor _interactor;

    public PassageManagementService(
        ILogger<PassageManagementService> logger,
        PersonPassagesInteractor personPassages)
    {
        _logger = logger;
        _interactor = personPassages;
    }

    [Authorize(Policy = "Write")]
    public override async Task<PassageResponse> Pass(PassageRequest request, ServerCallContext context)
    {
        var result = await _interactor.Pass(request, context.CancellationToken);
        // Only a null Model counts as failure here, and the Success flag is not consulted; any
        // failure becomes an Internal status.
        if (result.Model != null)
        {
            return result.Model;
        }
        else
        {
            throw new RpcException(new Status(StatusCode.Internal, "ProcessPassage"));
        }
    }
}
