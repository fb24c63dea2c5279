using System.Threading;

using Grpc.Core;

namespace ixraren.interactions.am.module.services;

/// <summary>
/// Write side of the per-call context; each call sets the Value of the one AsyncLocal holder.
/// </summary>
internal interface IGrpcContextAccessor
{
    AsyncLocal<ServerCallContext> ServerCallContext { get; }
}
