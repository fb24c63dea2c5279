/*
 * Answers the gRPC server-info query by asking ServerInfoInteractor for current data and copying
 * its version and node name into the reply; the call needs no authentication.
 */
using System;
using System.Threading.Tasks;
using Ixraren.Em;
using ixraren.interactions.em.module.interactors;
using ixraren.lib.environmental.module;
using Grpc.Core;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;

namespace ixraren.interactions.em.module.handlers
{
    public class EmServerInfoManagementService: ServerInfoManagement.ServerInfoManagementBase
    {
        private readonly ILogger _logger;
        private readonly ServerInfoInteractor _interactor;
        public EmServerInfoManagementService(ILogger<EmServerInfoManagementService> logger, ServerInfoInteractor interactor)
        {
            _logger = logger;
            _interactor = interactor;
        }
        
        /// <summary>
        /// AllowAnonymous exempts this method from authorization, so unauthenticated clients can
        /// call it.
        /// </summary>
        [AllowAnonymous]
        public override async Task<GetServerInfoResponse> GetServerInfo(GetServerInfoRequest request, ServerCallContext context)
        {
            _logger.LogDebug("GetServerInfo requested");
            
            var data = await _interactor.GetServerInfo();
            
            // Only Version and NodeName from the interactor's data go into the reply.
            return new GetServerInfoResponse
            {
                Version = data.Version,
                NodeName = data.NodeName
            };
        }
    }
}
