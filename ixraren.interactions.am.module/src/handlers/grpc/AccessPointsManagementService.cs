/*
 * Exposes access point create, delete, get, list and update as gRPC calls. Each call is gated by a
 * named authorization policy and handed to AccessPointsInteractor with the call's cancellation
 * token. Before the interactor runs, descriptors are checked by validators taken from the injected
 * factory, resolved by descriptor type. Every call reads the interactor's result (Success, Model,
 * ResultCode) to build its reply. Create, delete, get and update turn ResultCode 404 into a
 * NotFound RpcException and any other failure into Internal. Listing reports every failure as
 * Internal.
 */
using Ixraren.Am;
using ixraren.interactions.am.module.handlers.validation;
using ixraren.interactions.am.module.interactors;
using FluentValidation;
using Google.Protobuf.Collections;
using Grpc.Core;
using Microsoft.AspNetCore.Authorization;

namespace ixraren.interactions.am.module.handlers.grpc;

public class AccessPointsManagementService: AccessPointsManagement.AccessPointsManagementBase
{
    private readonly ILogger _logger;
    private readonly AccessPointsInteractor _accessPointsInteractor;
    private readonly IValidatorFactory _validationFactory;

    public AccessPointsManagementService(ILogger<AccessPointsManagementService> logger, IValidatorFactory validationFactory, AccessPointsInteractor accessPointsInteractor)
    {
        _logger = logger;
        _validationFactory = validationFactory;
        _accessPointsInteractor = accessPointsInteractor;
    }

    /// <summary>
    /// ASP.NET Core authorization checks the Write policy before the body runs, so a caller who
    /// fails it never reaches validation or the interactor.
    /// </summary>
    [Authorize(Policy = "Write")]
    public override async Task<CreateAccessPointResponse> CreateAccessPoint(CreateAccessPointRequest request, ServerCallContext context)
    {
        var validator = _validationFactory.GetValidator<AccessPointDescriptor>();
        validator.ValidateAndThrowRpc(request.AccessPoint);

        var result = await _accessPointsInteractor.CreateAccessPoint(request.AccessPoint, context.CancellationToken);

        // A success carrying a null Model also falls into the error branch, where anything but
        // ResultCode 404 surfaces as Internal.
        if (result.Success && result.Model != null)
            return new CreateAccessPointResponse {AccessPoint = result.Model};
        else
        {
            if (result.ResultCode == 404)
                throw new RpcException(new Status(StatusCode.NotFound, "Not found access point"));

            throw new RpcException(new Status(StatusCode.Internal, "Update access point failed"));
        }
    }

    [Authorize(Policy = "Write")]
    public override async Task<DeleteAccessPointResponse> DeleteAccessPoints(DeleteAccessPointsRequest request, ServerCallContext context)
    {
        // Guid.Parse throws FormatException on a malformed id, so one bad id fails the whole batch
        // before the interactor is called. An empty Ids list becomes an empty array.
        var ids = request.Ids.Select(x => Guid.Parse(x)).ToArray();
        var result = await _accessPointsInteractor.DeleteAccessPoints(ids, context.CancellationToken);

        if (result.Success && result.Model != null)
        {
            var deleteResult = new DeleteAccessPointResponse();
            // Generated repeated fields are read-only properties, so the deleted entries are
            // copied in with AddRange instead of being assigned.
            deleteResult.AccessPoints.AddRange(result.Model);
            return deleteResult;
        }
        else
        {
            if (result.ResultCode == 404)
                throw new RpcException(new Status(StatusCode.NotFound, "Not found access point"));

            throw new RpcException(new Status(StatusCode.Internal, "Update access point failed"));
        }
    }

    [Authorize(Policy = "Read")]
    public override async Task<GetAccessPointResponse> GetAccessPoint(GetAccessPointRequest request, ServerCallContext context)
    {
        var result = await _accessPointsInteractor.GetAccessPoint(Guid.Parse(request.Id), context.CancellationToken);

        if (result.Success && result.Model != null)
            return new GetAccessPointResponse() {AccessPoint = result.Model};
        else
        {
            if (result.ResultCode == 404)
                throw new RpcException(new Status(StatusCode.NotFound, "Not found access point"));

            throw new RpcException(new Status(StatusCode.Internal, "Update access point failed"));
        }
    }

    [Authorize(Policy = "Read")]
    public override async Task<ListAccessPointsResponse> ListAccessPoints(ListAccessPointsRequest request, ServerCallContext context)
    {
        // The whole request is passed through, so paging and filtering are decided by the
        // interactor. Its Model is already the response message and is returned as is.
        var result = await _accessPointsInteractor.ListAccessPoints(request, context.CancellationToken);

        if (result.Success && result.Model != null)
            return result.Model;
        else
            throw new RpcException(new Status(StatusCode.Internal, "Receiving access points failed"));
    }

    [Authorize(Policy = "Write")]
    public override async Task<UpdateAccessPointsResponse> UpdateAccessPoints(UpdateAccessPointsRequest request, ServerCallContext context)
    {
        // Every packet is checked before the single UpdateAccessPoints call. A packet without an
        // AccessPoint is not validated but is still sent on.
        foreach (var packet in request.AccessPointPackets)
        {
            if (packet.AccessPoint != null)
            {
                var validator = _validationFactory.GetValidator<AccessPointDescriptor>();
                validator.ValidateAndThrowRpc(packet.AccessPoint);
            }
        }

        var result = await _accessPointsInteractor.UpdateAccessPoints(request, context.CancellationToken);

        // Only Success is tested here, so on success the Model is taken as non-null and copied
        // into the response.
        if (result.Success)
        {
            var @out = new UpdateAccessPointsResponse();
            @out.AccessPoints.AddRange(result.Model!);
            return @out;
        }
        else
        {
            if (result.ResultCode == 404)
                throw new RpcException(new Status(StatusCode.NotFound, "Not found access point"));

            throw new RpcException(new Status(StatusCode.Internal, "Update access point failed"));
        }
    }
}
