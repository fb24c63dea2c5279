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
    /// Watch defers to the generated base, which answers Unimplemented.
    /// </summary>
    public override Task Watch(HealthCheckRequest request, IServerStreamWriter<HealthCheckResponse> responseStream, ServerCallContext context)
    {
        return base.Watch(request, responseStream, context);
    }
}
