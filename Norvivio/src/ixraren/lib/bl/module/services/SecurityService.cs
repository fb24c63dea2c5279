/*
 * Finds a role's plugin permission for one access point on a node by paging through
 * ListObjectsPermissionsInfo on the gRPC channel registered under the library key.
 * PluginAccessUnspecified is returned when an input is blank, nothing matches, or a call fails.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Norvivio.Bl.Security;
using Grpc.Core;
using Grpc.Net.Client;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace ixraren.lib.bl.module.services;

/// <summary>
/// Сервис безопасности
/// </summary>
internal class SecurityService : IBlSecurityService
{
    private ILogger<SecurityService> logger;
    private Norvivio.Bl.Security.SecurityService.SecurityServiceClient _client;
    
    public SecurityService([FromKeyedServices(ServiceExtensions.ASM)] GrpcChannel channel, ILogger<SecurityService> logger)
    {
        this.logger = logger;
        this._client = new Norvivio.Bl.Security.SecurityService.SecurityServiceClient(channel);
    }
    
    public async ValueTask<EPluginAccess> GetPermissions(
        string roleId,
        string nodeName,
        string accessPoint,
        CancellationToken token
    )
    {
        // Blank accessPoint or nodeName skips the server call, but roleId is sent unchecked.
        if (string.IsNullOrWhiteSpace(accessPoint))
        {
            return EPluginAccess.PluginAccessUnspecified;
        }
        if (string.IsNullOrWhiteSpace(nodeName))
        {
            return EPluginAccess.PluginAccessUnspecified;
        }
        // An empty token requests the first page, and each reply's NextPageToken feeds the next
        // request until a blank token ends the loop.
        string nextPageToken = "";
        ListObjectsPermissionsInfoRequest request = new ()
        {
            NodeName = nodeName,
            RoleId = roleId,
        };
        try
        {
            do
            {
                if (token.IsCancellationRequested)
                {
                    throw new OperationCanceledException(token);
                }
                request.PageToken = nextPageToken;
                var response = await this._client.ListObjectsPermissionsInfoAsync(
                    request,
                    cancellationToken: token
                );
                foreach (var itm in response.Items)
                {
                    // The first item whose AccessPoint matches and whose PluginPermissions is set
                    // decides the result. A match without permissions is skipped and the search
                    // goes on.
                    if (itm.AccessPoint != accessPoint)
                    {
                        continue;
                    }
                    if (itm.PluginPermissions != null)
                    {
                        return itm.PluginPermissions.PluginAccess;
                    }

                }
                nextPageToken = response.NextPageToken;

            } while (!string.IsNullOrWhiteSpace(nextPageToken));
        }
        catch (Exception ex)
        {
            // This also catches the OperationCanceledException thrown above, so cancellation and
            // RPC errors are logged and the caller gets Unspecified instead of an exception.
            logger?.LogError(ex, "[{service}] Failed to get permissions info", nameof(SecurityService));
        }
        return EPluginAccess.PluginAccessUnspecified;
    }
}
