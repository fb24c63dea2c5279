/*
 * Server-side gRPC interceptor that handles unary, client-streaming, server-streaming and duplex
 * calls the same way. For each call it stores the call's ServerCallContext in the AsyncLocal held
 * by IGrpcContextAccessor, then runs the handler. Because the value is set before the continuation
 * is awaited, the handler and everything it awaits see this call's context, while concurrent calls
 * keep their own.
 */
using System;
using System.Threading.Tasks;
using ixraren.interactions.em.module.services;
using Grpc.Core;
using Grpc.Core.Interceptors;
using Microsoft.Extensions.DependencyInjection;

namespace ixraren.interactions.em.module.interceptors;

/// <summary>
/// Interceptor that is server side.
/// </summary>
public class ScopedInterceptor : Interceptor
{
    /// <summary>
    /// Used on every call to look up the accessor afresh; the accessor instance is not cached in
    /// the interceptor.
    /// </summary>
    private IServiceProvider _serviceProvider;

    public ScopedInterceptor(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    public override async Task<TResponse> UnaryServerHandler<TRequest, TResponse>(TRequest request, ServerCallContext context, UnaryServerMethod<TRequest, TResponse> continuation)
    {
        setupContext(context);
        return await continuation(request, context);
    }

    public override async Task<TResponse> ClientStreamingServerHandler<TRequest, TResponse>(
        IAsyncStreamReader<TRequest> requestStream,
        ServerCallContext context,
        ClientStreamingServerMethod<TRequest, TResponse> continuation)
    {
        setupContext(context);
        return await continuation(requestStream, context);
    }

    public override async Task ServerStreamingServerHandler<TRequest, TResponse>(
        TRequest request, 
        IServerStreamWriter<TResponse> responseStream,
        ServerCallContext context,
        ServerStreamingServerMethod<TRequest, TResponse> continuation)
    {
        setupContext(context);
        await continuation(request, responseStream, context);
    }
    public override async Task DuplexStreamingServerHandler<TRequest, TResponse>(
        IAsyncStreamReader<TRequest> requestStream,
        IServerStreamWriter<TResponse> responseStream,
        ServerCallContext context,
        DuplexStreamingServerMethod<TRequest, TResponse> continuation)
    {
        setupContext(context);
        await continuation(requestStream, responseStream, context);
    }
    
    /// <summary>
    /// GetRequiredService throws when no IGrpcContextAccessor is registered, so the call fails
    /// before its handler runs. Since each caller here is an async method, the value stays within
    /// that call's flow and does not leak back to whoever invoked the interceptor.
    /// </summary>
    private void setupContext(ServerCallContext context)
    {
        _serviceProvider.GetRequiredService<IGrpcContextAccessor>().ServerCallContext.Value = context;
    }


}
