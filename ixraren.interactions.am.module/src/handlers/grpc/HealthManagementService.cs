using Ixraren.Am.Internal;
using Grpc.Core;

namespace ixraren.interactions.am.module.handlers.grpc;

/// <summary>
/// Health endpoint without an Authorize policy.
/// </summary>
public class HealthManagementService: Health.HealthBase
{
    /// <summary>
    /// Always reports Serving and does not check any dependency.
    /// </summary>
    public override async Task<HealthCheckResponse> Check(HealthCheckRequest request, ServerCallContext context)
    {
        return new HealthCheckResponse()
        {
            Status = HealthCheckResponse.Types.ServingStatus.Serving
        };
    }

    /// <summary>
    /// Sends the status that Check gives, then holds the call until the caller ends it.
    /// </summary>
    public override async Task Watch(HealthCheckRequest request, IServerStreamWriter<HealthCheckResponse> responseStream, ServerCallContext context)
    {
        await responseStream.WriteAsync(await Check(request, context));
        await Task.Delay(Timeout.Infinite, context.CancellationToken).ConfigureAwait(ConfigureAwaitOptions.SuppressThrowing);
    }
}
