/*
 * Serves listings of property values for departments, persons, identifiers, levels, access points,
 * timezones, timezone intervals and shiftwork intervals. Each RPC forwards its request and
 * cancellation token to the matching PropertiesInteractor method and hands the result to
 * makeResponse, the single place where interactor outcomes become gRPC replies.
 */
using Ixraren.Am;
using ixraren.interactions.am.module.interactors;
using Grpc.Core;


namespace ixraren.interactions.am.module.handlers.grpc;

public class PropertiesManagementService : PropertiesManagement.PropertiesManagementBase 
{
    private readonly ILogger _logger;
    private readonly PropertiesInteractor _propertiesInteractor;

    public PropertiesManagementService(ILogger<PropertiesSchemaManagementService> logger, PropertiesInteractor propertiesInteractor)
    {
        _logger = logger;
        _propertiesInteractor = propertiesInteractor;
    }

    /// <summary>
    /// All eight list methods are identical apart from the interactor method called, so another
    /// entity kind needs only one more forward of this shape.
    /// </summary>
    public async override Task<ListPropertiesResponse> ListDepartmentProperties(ListPropertiesRequest request, ServerCallContext context)
    {
        var p = await _propertiesInteractor.ListDepartmentProperties(request, context.CancellationToken);
        return makeResponse(p);
    }

    public async override Task<ListPropertiesResponse> ListPersonProperties(ListPropertiesRequest request, ServerCallContext context)
    {
        var p = await _propertiesInteractor.ListPersonProperties(request, context.CancellationToken);
        return makeResponse(p);
    }

    public async override Task<ListPropertiesResponse> ListIdentifierProperties(ListPropertiesRequest request, ServerCallContext context)
    {
        var p = await _propertiesInteractor.ListIdentifierProperties(request, context.CancellationToken);
        return makeResponse(p);
    }

    public async override Task<ListPropertiesResponse> ListLevelProperties(ListPropertiesRequest request, ServerCallContext context)
    {
        var p = await _propertiesInteractor.ListLevelProperties(request, context.CancellationToken);
        return makeResponse(p);
    }

    public async override Task<ListPropertiesResponse> ListAccessPointProperties(ListPropertiesRequest request, ServerCallContext context)
    {
        var p = await _propertiesInteractor.ListAccessPointProperties(request, context.CancellationToken);
        return makeResponse(p);
    }

    public async override Task<ListPropertiesResponse> ListTimezoneProperties(ListPropertiesRequest request, ServerCallContext context)
    {
        var p = await _propertiesInteractor.ListTimezoneProperties(request, context.CancellationToken);
        return makeResponse(p);
    }

    public async override Task<ListPropertiesResponse> ListTimezoneIntervalProperties(ListPropertiesRequest request, ServerCallContext context)
    {
        var p = await _propertiesInteractor.ListTimezoneIntervalProperties(request, context.CancellationToken);
        return makeResponse(p);
    }

    public async override Task<ListPropertiesResponse> ListTimezoneShiftworkIntervalProperties(ListPropertiesRequest request, ServerCallContext context)
    {
        var p = await _propertiesInteractor.ListTimezoneShiftworkIntervalProperties(request, context.CancellationToken);
        return makeResponse(p);
    }

    /// <summary>
    /// Non-generic because every method here returns ListPropertiesResponse. The model is returned
    /// only when Success is true and Model is non-null; otherwise ResultCode 404 becomes NotFound
    /// and any other code becomes Internal, so a successful result with a null model and code 200
    /// is reported as Internal.
    /// </summary>
    private ListPropertiesResponse makeResponse(models.Option<ListPropertiesResponse> result) 
    {
        switch(result) {
          case { Success: true, Model: {} data}: 
                return data;
            default: 
                throw result.ResultCode switch 
                    {
                        404 => new RpcException(new Grpc.Core.Status(Grpc.Core.StatusCode.NotFound, "Not found property schema")),
                        _ => new RpcException(new Grpc.Core.Status(Grpc.Core.StatusCode.Internal, "List property schemas failed")),
                    };
          }
    }
}
