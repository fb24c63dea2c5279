/*
 * Singleton holder of the current gRPC call for each async flow. It exposes that call's request
 * services as an IServiceProvider.
 */
using System;
using System.Threading;
using ixraren.boilerplate.common.module;
using Grpc.Core;
using Microsoft.AspNetCore.Http;

namespace ixraren.interactions.em.module.services;

internal class GrpcContext: IGrpcContext, IServiceProvider, IGrpcContextAccessor, IGrpcContextProvider
{
    /// <summary>
    /// The type is declared nullable here, matching the null checks in Available and GetService.
    /// </summary>
    public AsyncLocal<ServerCallContext?> ServerCallContext { get; } = new();

    public bool Available => ServerCallContext?.Value != null;

    public object? GetService(Type serviceType)
    {
        return ServerCallContext?.Value?.GetHttpContext()?.RequestServices.GetService(serviceType);
    }
}
