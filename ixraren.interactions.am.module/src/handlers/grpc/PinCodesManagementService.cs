/*
 * Exposes pin code create, delete, get, list and update as gRPC calls over PinCodesInteractor.
 * Each call passes on its cancellation token, so the interactor receives the client's cancellation
 * or deadline. Create and update validate each PinCodeDescriptor first, while delete and get parse
 * string ids into Guids before calling the interactor. In every method except list, a failed
 * result with ResultCode equal to the HTTP 404 constant becomes gRPC NotFound. Any other failure
 * becomes Internal.
 */
using Ixraren.Am;
using ixraren.interactions.am.module.handlers.validation;
using ixraren.interactions.am.module.interactors;
using FluentValidation;
using Grpc.Core;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;

namespace ixraren.interactions.am.module.handlers.grpc;

public class PinCodesManagementService 
    : PinCodesManagement.PinCodesManagementBase
{
    private readonly Microsoft.Extensions.Logging.ILogger _logger;
    private readonly IValidatorFactory _validationFactory;
    private readonly PinCodesInteractor _pinCodesInteractor;

    public PinCodesManagementService(
        Microsoft.Extensions.Logging.ILogger<PinCodesManagementService> logger,
        IValidatorFactory validationFactory,
        PinCodesInteractor pinCodesInteractor)
    {
        _logger = logger;
        _validationFactory = validationFactory;
        _pinCodesInteractor = pinCodesInteractor;
    }


    /// <summary>
    /// Requires the "Write" authorization policy; get and list require "Read".
    /// </summary>
    [Authorize(Policy = "Write")]
    public override async Task<CreatePinCodeResponse> CreatePinCode(
        CreatePinCodeRequest request, 
        ServerCallContext context)
    {
        // This runs before the interactor, so if ValidateAndThrowRpc throws, the interactor is not
        // called.
        _validationFactory
            .GetValidator<PinCodeDescriptor>()
            .ValidateAndThrowRpc(request.PinCode);

        var op = await _pinCodesInteractor
            .CreatePinCode(request.PinCode, context.CancellationToken);

        // Success with a null Model is not treated as success; it falls through to the 404 check
        // and otherwise ends as Internal.
        if (op.Success && op.Model != null)
            return new CreatePinCodeResponse
            {
                PinCode = op.Model
            };

        if (op.ResultCode == StatusCodes.Status404NotFound)
            throw new RpcException(new Status(
                StatusCode.NotFound,
                "Not found pin code"));

        throw new RpcException(new Status(
            StatusCode.Internal,
            "Update pin code failed"));
    }


    [Authorize(Policy = "Write")]
    public override async Task<DeletePinCodesResponse> DeletePinCodes(
        DeletePinCodesRequest request, 
        ServerCallContext context)
    {
        // Each id goes through Guid.Parse during ToArray, before the interactor runs. An id that
        // is not a Guid throws FormatException, and nothing is passed on for deletion.
        var op = await _pinCodesInteractor.DeletePinCodes(
            request.Ids.Select(x => Guid.Parse(x)).ToArray(), 
            context.CancellationToken);

        if (op.Success && op.Model != null)
        {
            var response = new DeletePinCodesResponse();
            // The generated PinCodes field is a read-only repeated field, so results are added
            // with AddRange.
            response.PinCodes.AddRange(op.Model);
            return response;
        }

        if (op.ResultCode == StatusCodes.Status404NotFound)
            throw new RpcException(new Status(
                StatusCode.NotFound,
                "Not found pin code"));

        throw new RpcException(new Status(
            StatusCode.Internal,
            "Update pin code failed"));
    }


    [Authorize(Policy = "Read")]
    public override async Task<GetPinCodeResponse> GetPinCode(
        GetPinCodeRequest request, 
        ServerCallContext context)
    {
        // A malformed Id throws FormatException from Guid.Parse here, so only well-formed ids
        // reach the interactor.
        var op = await _pinCodesInteractor
            .GetPinCode(Guid.Parse(request.Id), context.CancellationToken);

        if (op.Success && op.Model != null)
            return new GetPinCodeResponse
            {
                PinCode = op.Model
            };

        // A missing pin code comes back as a failed result with ResultCode 404, and the client
        // then receives it as NotFound rather than Internal.
        if (op.ResultCode == StatusCodes.Status404NotFound)
            throw new RpcException(new Status(
                StatusCode.NotFound,
                "Not found pin code"));

        throw new RpcException(new Status(
            StatusCode.Internal,
            "Update pin code failed"));

    }


    [Authorize(Policy = "Read")]
    public override async Task<ListPinCodesResponse> ListPinCodes(
        ListPinCodesRequest request, 
        ServerCallContext context)
    {
        var op = await _pinCodesInteractor
            .ListPinCodes(
                request, 
                context.CancellationToken);

        if (op.Success && op.Model != null)
            return op.Model;

        // Unlike the other methods, list has no NotFound case; every failure or missing Model is
        // reported as Internal.
        throw new RpcException(new Status(
            StatusCode.Internal,
            "Receiving pin codes failed"));
    }


    [Authorize(Policy = "Write")]
    public override async Task<UpdatePinCodesResponse> UpdatePinCodes(
        UpdatePinCodesRequest request, 
        ServerCallContext context)
    {
        // Only the PinCode inside each packet is validated. All of them are checked before the one
        // UpdatePinCodes call, so any rejection stops the whole batch.
        foreach (var p in request.PinCodePackets)
        {
            _validationFactory
                .GetValidator<PinCodeDescriptor>()
                .ValidateAndThrowRpc(p.PinCode);
        }

        var op = await _pinCodesInteractor.UpdatePinCodes(request, context.CancellationToken);

        if (op.Success)
        {
            var response = new UpdatePinCodesResponse();
            response.PinCodes.AddRange(op.Model);
            return response;
        }

        if (op.ResultCode == StatusCodes.Status404NotFound)
            throw new RpcException(new Status(
                StatusCode.NotFound,
                "Not found pin code"));

        throw new RpcException(new Status(
            StatusCode.Internal,
            "Update pin code failed"));
    }
}
