using System.Threading;

using Grpc.Core;

namespace ixraren.interactions.am.module.services;

/// <summary>
/// Write side of the per-call context; the AsyncLocal holder can be set but not read through this
/// interface.
/// </summary>
internal interface IGrpcContextAccessor
{
    AsyncLocal<ServerCallContext> ServerCallContext { set; }
}
