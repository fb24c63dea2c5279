/*
 * Serves property scheme list and update calls over PropertySchemeInteractor for two entry kinds,
 * person and department. Each public handler only fixes a PropertyEntryTypes value and delegates
 * to a private helper, so all four share the same interactor call and the same result handling. A
 * failed result with the HTTP 404 constant as ResultCode becomes gRPC NotFound. Any other failure,
 * or a success without a Model and with no 404 code, becomes Internal.
 */
using Ixraren.Am;
using ixraren.interactions.am.module.interactors;
using ixraren.data.am.module.models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Grpc.Core;

namespace ixraren.interactions.am.module.handlers.grpc;

public class PropertiesSchemeManagementService
    : PropertiesSchemeManagement.PropertiesSchemeManagementBase
{
    private readonly Microsoft.Extensions.Logging.ILogger _logger;
    private readonly PropertySchemeInteractor _propertiesSchemeInteractor;

    public PropertiesSchemeManagementService(
        Microsoft.Extensions.Logging.ILogger<PropertiesSchemeManagementService> logger,
        PropertySchemeInteractor propertiesSchemeInteractor)
    {
        _logger = logger;
        _propertiesSchemeInteractor = propertiesSchemeInteractor;
    }

    /// <summary>
    /// Read calls use the "Read" policy and update calls use "Write". The fixed entry type, not the
    /// request, decides whether person or department schemes are listed.
    /// </summary>
    [Authorize(Policy = "Read")]
    public override Task<ListPropertySchemeResponse> ListPersonPropertySchemes(
        ListPropertySchemeRequest request, 
        ServerCallContext context)
    {
        return listScheme(
            PropertyEntryTypes.Person, 
            request, 
            context);

    }

    [Authorize(Policy = "Read")]
    public override Task<ListPropertySchemeResponse> ListDepartmentPropertySchemes(
        ListPropertySchemeRequest request, 
        ServerCallContext context)
    {
        return listScheme(
            PropertyEntryTypes.Department, 
            request, 
            context);
    }



    [Authorize(Policy = "Write")]
    public override Task<UpdatePropertySchemeResponse> UpdatePersonPropertySchemes(
        UpdatePropertySchemeRequest request, 
        ServerCallContext context)
    {
        return upsertScheme(
            PropertyEntryTypes.Person, 
            request, 
            context);
    }

    [Authorize(Policy = "Write")]
    public override Task<UpdatePropertySchemeResponse> UpdateDepartmentPropertySchemes(
        UpdatePropertySchemeRequest request, 
        ServerCallContext context)
    {
        return upsertScheme(
            PropertyEntryTypes.Department, 
            request, 
            context);
    }
    #region Private methods

    /// <summary>
    /// Passes the request and entry type to ListPropertySchemes and returns its Model directly,
    /// since the interactor already builds the ListPropertySchemeResponse.
    /// </summary>
    private async Task<ListPropertySchemeResponse> listScheme(
        PropertyEntryTypes entryType,
        ListPropertySchemeRequest request, 
        ServerCallContext context)
    {
        var op = await _propertiesSchemeInteractor
            .ListPropertySchemes(
                request, 
                entryType,
                context.CancellationToken);

        // Example: a result with Success true and Model null skips this return, and with
        // ResultCode 200 it reaches the final throw as Internal.
        if (op.Success && op.Model != null)
            return op.Model;

        if (op.ResultCode == StatusCodes.Status404NotFound)
            throw new RpcException(new Status(
                StatusCode.NotFound, 
                "Not found property scheme"));

        throw new RpcException(new Status(
            StatusCode.Internal, 
            "List property scheme failed"));
    }

    /// <summary>
    /// Both update handlers go through UpsertPropertyScheme, so one request type serves both kinds
    /// and the interactor's result decides the outcome. Its Model is the
    /// UpdatePropertySchemeResponse returned to the caller.
    /// </summary>
    private async Task<UpdatePropertySchemeResponse> upsertScheme(
        PropertyEntryTypes entryType,
        UpdatePropertySchemeRequest request, 
        ServerCallContext context)
    {
        var op = await _propertiesSchemeInteractor
            .UpsertPropertyScheme(
                request, 
                entryType,
                context.CancellationToken);

        if (op.Success && op.Model != null)
            return op.Model;

        if (op.ResultCode == StatusCodes.Status404NotFound)
            throw new RpcException(new Status(
                StatusCode.NotFound,
                "Not found property scheme"));

        throw new RpcException(new Status(
            StatusCode.Internal,
            "Update property scheme failed"));
    }
    #endregion
}
