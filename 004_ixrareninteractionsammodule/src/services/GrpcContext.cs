using System;
using System.Threading;
using ixraren.boilerplate.common.module;
using Grpc.Core;
using Microsoft.AspNetCore.Http;

namespace ixraren.interactions.am.module.services;

internal class GrpcContext: IGrpcContext, IServiceProvider, IGrpcContextAccessor, IGrpcContextProvider
{
    public AsyncLocal<ServerCallContext> ServerCallContext { get; set; }

    public bool Available => ServerCallContext?.Value != null;

    public object? GetService(Type serviceType)
    {
        return ServerCallContext?.Value?.GetHttpContext()?.RequestServices.GetService(serviceType);
    }
}

internal class GrpcSession: IGrpcSession
{
        public GrpcSession(IGrpcContextProvider grpcContextProvider)
        {
            var httpContext = grpcContextProvider.ServerCallContext?.Value?.GetHttpContext();
            SessionId = Guid.NewGuid();
            UserClaims = new GrpcUserClaims(httpContext);
        }
        public Guid SessionId { get; }
        public IGrpcUserClaims UserClaims { get; }
}

internal class GrpcUserClaims: IGrpcUserClaims
{
        public GrpcUserClaims(HttpContext? httpContext)
        {
            _httpContext = httpContext;
        }

        public string Login =>
            _httpContext?
                .User
                .FindFirst("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name")?
                .Value ?? "";
        public IReadOnlyCollection<string> Roles => _httpContext?
            .User
            .Claims
            .Where(x=> x.Type == "http://schemas.microsoft.com/ws/2008/06/identity/claims/role")
            .Select(x=>x.Value)
            .ToList() ?? new List<string>();

        private HttpContext? _httpContext;
}
