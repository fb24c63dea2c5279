/*
 * Builds a session for the current gRPC call, with a new random identifier and user claims read
 * from its HTTP context.
 */
using System;
using ixraren.boilerplate.common.module;
using Grpc.Core;
using Microsoft.AspNetCore.Http;

namespace ixraren.interactions.em.module.services;

internal class GrpcSession: IGrpcSession
{
        public GrpcSession(IGrpcContextProvider grpcContextProvider)
        {
            // Null without a current call; the claims then come back empty.
            var httpContext = grpcContextProvider.ServerCallContext?.Value?.GetHttpContext();
            SessionId = Guid.NewGuid();
            UserClaims = new GrpcUserClaims(httpContext);
        }
        public Guid SessionId { get; }
        public IGrpcUserClaims UserClaims { get; }
}
