/*
 * Exposes an AsyncLocal holder of a gRPC ServerCallContext, whose value flows with the async call.
 */
using System.Threading;

using Grpc.Core;

namespace ixraren.interactions.am.module.services;

internal interface IGrpcContextProvider
{
    AsyncLocal<ServerCallContext> ServerCallContext { get; }
}
