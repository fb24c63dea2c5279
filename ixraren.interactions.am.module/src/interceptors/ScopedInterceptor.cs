using ixraren.interactions.am.module.services;
using Grpc.Core;
using Grpc.Core.Interceptors;
using Microsoft.Extensions.DependencyInjection;
using System.Threading;
using System.Threading.Tasks;
using System;

namespace ixraren.interactions.am.module.interceptors
{
	// https://github.com/dotnet-architecture/eShop-on-Containers/issues/248
	// https://github.com/grpc/grpc-dotnet/issues/1040
	public class ScopedInterceptor : Interceptor
	{
		IServiceProvider _serviceProvider;

		public ScopedInterceptor(IServiceProvider serviceProvider)
			=> _serviceProvider = serviceProvider;

		/// <summary>
		/// Each handler stores the call context before invoking the service method, so scoped
		/// services resolved during the call can read it.
		/// </summary>
		public override async Task<TResponse> UnaryServerHandler<TRequest, TResponse>(TRequest request, ServerCallContext context, UnaryServerMethod<TRequest, TResponse> continuation)
		{
			setupContext(context);
			return await continuation(request, context);
		}
		public override async Task<TResponse> ClientStreamingServerHandler<TRequest, TResponse>(IAsyncStreamReader<TRequest> requestStream, ServerCallContext context, ClientStreamingServerMethod<TRequest, TResponse> continuation)
		{
			setupContext(context);
			return await continuation(requestStream, context);
		}
		public override async Task ServerStreamingServerHandler<TRequest, TResponse>(TRequest request, IServerStreamWriter<TResponse> responseStream, ServerCallContext context, ServerStreamingServerMethod<TRequest, TResponse> continuation)
		{
			setupContext(context);
			await continuation(request, responseStream, context);
		}
		public override async Task DuplexStreamingServerHandler<TRequest, TResponse>(IAsyncStreamReader<TRequest> requestStream, IServerStreamWriter<TResponse> responseStream, ServerCallContext context, DuplexStreamingServerMethod<TRequest, TResponse> continuation)
		{
			setupContext(context);
			await continuation(requestStream, responseStream, context);
		}

		/// <summary>
		/// The accessor comes from the root provider given to the constructor, not from the call's
		/// own scope. Each call sets the Value of its one AsyncLocal, seen in that call's own flow, so the
		/// accessor must be registered as something this root provider can resolve.
		/// </summary>
		void setupContext(ServerCallContext context)
		{
			var n = _serviceProvider.GetRequiredService<IGrpcContextAccessor>();
			n.ServerCallContext.Value = context;
		}
	}
}
