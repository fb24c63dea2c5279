/*
 * Keeps the gRPC call of the current async flow and exposes that request's services through it.
 * GrpcSession reads the call once, at construction, to create a session id and the user claims.
 */
using System;
using System.Threading;
using ixraren.boilerplate.common.module;
using Grpc.Core;
using Microsoft.AspNetCore.Http;

namespace ixraren.interactions.am.module.services;

internal class GrpcContext: IGrpcContext, IServiceProvider, IGrpcContextAccessor, IGrpcContextProvider
{
    /// <summary>
    /// AsyncLocal keeps a separate value per async flow, so one singleton serves concurrent calls.
    /// Value must be set inside the call's own flow to be seen there.
    /// </summary>
    public AsyncLocal<ServerCallContext> ServerCallContext { get; } = new();

    public bool Available => ServerCallContext?.Value != null;

    public object? GetService(Type serviceType)
    {
        // Returns null, instead of throwing, when no call is set or the call has no HttpContext.
        return ServerCallContext?.Value?.GetHttpContext()?.RequestServices.GetService(serviceType);
    }
}

internal class GrpcSession: IGrpcSession
{
        public GrpcSession(IGrpcContextProvider grpcContextProvider)
        {
            var httpContext = grpcContextProvider.ServerCallContext?.Value?.GetHttpContext();
            // httpContext is null when this flow has no call, and it is passed to the claims
            // reader as it is. The random id is new for each session instance.
            SessionId = Guid.NewGuid();
            // The claims reader of EM (ixraren.interactions.em.module's GrpcUserClaims.cs, built into AM as well).
            UserClaims = new em.module.services.GrpcUserClaims(httpContext);
        }
        public Guid SessionId { get; }
        public IGrpcUserClaims UserClaims { get; }
}
