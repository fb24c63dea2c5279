using System.Threading;
using Grpc.Core;

namespace ixraren.interactions.em.module.services
{
    /// <summary>
    /// Write side of the per-call ServerCallContext holder.
    /// </summary>
    internal interface IGrpcContextAccessor
    {
        /// <summary>
        /// One AsyncLocal for all calls: the Value a call sets flows down that call's async chain and
        /// is not seen by unrelated calls.
        /// </summary>
        AsyncLocal<ServerCallContext> ServerCallContext { get; }
    }
}
