/*
 * Serves property schema listings and upserts over gRPC for the same eight entity kinds, requiring
 * the Read policy for list calls and the Write policy for update calls. Every method forwards the
 * request and the call's cancellation token to the PropertySchemaInteractor method for its kind.
 * It then passes the result through the generic makeResponse, so list and update replies share one
 * success and error mapping. The injected interactor is the only state the service keeps.
 */
using Ixraren.Am;
using ixraren.interactions.am.module.interactors;
using Grpc.Core;


using Microsoft.AspNetCore.Authorization;
using Grpc.AspNetCore.Server;

namespace ixraren.interactions.am.module.handlers.grpc;

public class PropertiesSchemaManagementService : PropertiesSchemeManagement.PropertiesSchemeManagementBase 
{
    private readonly PropertySchemaInteractor _interactor;

    public PropertiesSchemaManagementService(
        ILogger<PropertiesSchemaManagementService> logger, 
        PropertySchemaInteractor propertiesSchemaInteractor)
    {
        _interactor = propertiesSchemaInteractor;
    }

    /// <summary>
    /// All list methods require the Read policy and differ only in which interactor list method
    /// they call; the request is passed through unchanged.
    /// </summary>
    [Authorize(Policy = "Read")]
    public async override Task<ListPropertySchemeResponse> ListDepartmentPropertySchemes(ListPropertySchemeRequest request, ServerCallContext context)
    {
        // The gRPC method names say Schemes while the interactor methods say Schemas; each RPC
        // maps to the interactor method for the same entity kind.
        var res = await _interactor.ListDepartmentPropertySchemas(request, context.CancellationToken);

        return makeResponse(res);
    }

    [Authorize(Policy = "Read")]
    public async override Task<ListPropertySchemeResponse> ListPersonPropertySchemes(ListPropertySchemeRequest request, ServerCallContext context)
    {
        var res = await _interactor.ListPersonPropertySchemas(request, context.CancellationToken);
        return makeResponse(res);
    }

    [Authorize(Policy = "Read")]
    public async override Task<ListPropertySchemeResponse> ListIdentifierPropertySchemes(ListPropertySchemeRequest request, ServerCallContext context)
    {
        var res = await _interactor.ListIdentifierPropertySchemas(request, context.CancellationToken);
        return makeResponse(res);
    }

    [Authorize(Policy = "Read")]
    public async override Task<ListPropertySchemeResponse> ListLevelPropertySchemes(ListPropertySchemeRequest request, ServerCallContext context)
    {
        var res = await _interactor.ListLevelPropertySchemas(request, context.CancellationToken);
        return makeResponse(res);
    }

    [Authorize(Policy = "Read")]
    public async override Task<ListPropertySchemeResponse> ListAccessPointPropertySchemes(ListPropertySchemeRequest request, ServerCallContext context)
    {
        var res = await _interactor.ListAccessPointPropertySchemas(request, context.CancellationToken);
        return makeResponse(res);
    }

    [Authorize(Policy = "Read")]
    public async override Task<ListPropertySchemeResponse> ListTimezonePropertySchemes(ListPropertySchemeRequest request, ServerCallContext context)
    {
        var res = await _interactor.ListTimezonePropertySchemas(request, context.CancellationToken);
        return makeResponse(res);
    }

    [Authorize(Policy = "Read")]
    public async override Task<ListPropertySchemeResponse> ListTimezoneIntervalPropertySchemes(ListPropertySchemeRequest request, ServerCallContext context)
    {
        var res = await _interactor.ListTimezoneIntervalPropertySchemas(request, context.CancellationToken);
        return makeResponse(res);
    }

    [Authorize(Policy = "Read")]
    public async override Task<ListPropertySchemeResponse> ListTimezoneShiftworkIntervalPropertySchemes(ListPropertySchemeRequest request, ServerCallContext context)
    {
        var res = await _interactor.ListTimezoneShiftworkIntervalPropertySchemas(request, context.CancellationToken);
        return makeResponse(res);
    }


    /// <summary>
    /// Update RPCs need the Write policy and map to the interactor's Upsert methods, so whether a
    /// call creates or replaces schemas is decided there; no validation runs in this class before
    /// the call.
    /// </summary>
    [Authorize(Policy = "Write")]
    public async override Task<UpdatePropertySchemeResponse> UpdateDepartmentPropertySchemes(UpdatePropertySchemeRequest request, ServerCallContext context)
    {
        var res = await _interactor.UpsertDepartmentPropertySchema(request, context.CancellationToken);
        return makeResponse(res);
    }

    [Authorize(Policy = "Write")]
    public async override Task<UpdatePropertySchemeResponse> UpdatePersonPropertySchemes(UpdatePropertySchemeRequest request, ServerCallContext context)
    {
        var res = await _interactor.UpsertPersonPropertySchema(request, context.CancellationToken);
        return makeResponse(res);
    }

    [Authorize(Policy = "Write")]
    public async override Task<UpdatePropertySchemeResponse> UpdateIdentifierPropertySchemes(UpdatePropertySchemeRequest request, ServerCallContext context)
    {
        var res = await _interactor.UpsertIdentifierPropertySchema(request, context.CancellationToken);
        return makeResponse(res);
    }

    [Authorize(Policy = "Write")]
    public async override Task<UpdatePropertySchemeResponse> UpdateLevelPropertySchemes(UpdatePropertySchemeRequest request, ServerCallContext context)
    {
        var res = await _interactor.UpsertLevelPropertySchema(request, context.CancellationToken);
        return makeResponse(res);
    }

    [Authorize(Policy = "Write")]
    public async override Task<UpdatePropertySchemeResponse> UpdateAccessPointPropertySchemes(UpdatePropertySchemeRequest request, ServerCallContext context)
    {
        var res = await _interactor.UpsertAccessPointPropertySchema(request, context.CancellationToken);
        return makeResponse(res);
    }

    [Authorize(Policy = "Write")]
    public async override Task<UpdatePropertySchemeResponse> UpdateTimezonePropertySchemes(UpdatePropertySchemeRequest request, ServerCallContext context)
    {
        var res = await _interactor.UpsertTimezonePropertySchema(request, context.CancellationToken);
        return makeResponse(res);
    }

    [Authorize(Policy = "Write")]
    public async override Task<UpdatePropertySchemeResponse> UpdateTimezoneIntervalPropertySchemes(UpdatePropertySchemeRequest request, ServerCallContext context)
    {
        var res = await _interactor.UpsertTimezoneIntervalPropertySchema(request, context.CancellationToken);
        return makeResponse(res);
    }

    [Authorize(Policy = "Write")]
    public async override Task<UpdatePropertySchemeResponse> UpdateTimezoneShiftworkIntervalPropertySchemes(UpdatePropertySchemeRequest request, ServerCallContext context)
    {
        var res = await _interactor.UpsertTimezoneShiftworkIntervalPropertySchema(request, context.CancellationToken);
        return makeResponse(res);
    }


    /// <summary>
    /// Generic over the response type so ListPropertySchemeResponse and
    /// UpdatePropertySchemeResponse share one mapping. A result counts as success only when Success
    /// is true and Model is non-null; otherwise ResultCode 404 becomes NotFound and any other code
    /// becomes Internal. The same message text is used for list and update calls, so a list failing
    /// with code 500 throws Internal carrying the update-failed text.
    /// </summary>
    private static T makeResponse<T>(models.Option<T> result) 
    {
        switch(result) {
          case { Success: true, Model: {} data}: 
                return data;
            default: 
                throw result.ResultCode switch 
                    {
                        404 => new RpcException(new Grpc.Core.Status(Grpc.Core.StatusCode.NotFound, "Not found property schema")),
                        _ => new RpcException(new Grpc.Core.Status(Grpc.Core.StatusCode.Internal, "Update property schemas failed")),
                    };
          }
    }
}
