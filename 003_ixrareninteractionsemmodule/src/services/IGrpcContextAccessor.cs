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
        /// An AsyncLocal value flows down the async call chain of the setter and is not seen by
        /// unrelated calls.
        /// </summary>
        AsyncLocal<ServerCallContext> ServerCallContext { set; }
    }
}
