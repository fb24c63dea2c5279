/*
 * Answers an anonymous gRPC request for the server's version and node name by asking
 * ServerInfoInteractor and copying those two fields into the response.
 */
using Ixraren.Am;
using ixraren.interactions.am.module.interactors;
using Grpc.Core;


using Microsoft.AspNetCore.Authorization;
using Grpc.AspNetCore.Server;

namespace ixraren.interactions.am.module.handlers.grpc;

public class ServerInfoManagementService : ServerInfoManagement.ServerInfoManagementBase 
{
    private readonly ILogger _logger;
    private readonly ServerInfoInteractor _interactor;

    public ServerInfoManagementService(
        ILogger<ServerInfoManagementService> logger, 
        ServerInfoInteractor interactor)
    {
        _logger = logger;
        _interactor = interactor;
    }

  

    /// <summary>
    /// AllowAnonymous lets callers reach this without meeting the Read or Write policies used
    /// elsewhere; the request fields are never read and no cancellation token is passed on.
    /// </summary>
    [AllowAnonymous]
    public async override Task<GetServerInfoResponse> GetServerInfo(GetServerInfoRequest request, ServerCallContext context)
    {
        _logger.LogDebug("GetServerInfo requested");
        var info = await _interactor.GetServerInfo();
        return new GetServerInfoResponse
        {
            Version = info.Version,
            NodeName = info.NodeName
        };
    }
}
