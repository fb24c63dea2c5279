/*
 * Exposes one AsyncLocal slot holding the current call's ServerCallContext.
 */
using System.Threading;
using Grpc.Core;

namespace ixraren.interactions.em.module.services
{
    internal interface IGrpcContextProvider
    {
        public AsyncLocal<ServerCallContext> ServerCallContext { get; }
    }
}
