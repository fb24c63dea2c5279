/*
 * Exposes create, delete, get, list and update of access levels as gRPC calls, with reads under
 * the Read policy and changes under the Write policy. Each call hands its request data and the
 * call's cancellation token to LevelsInteractor. It then turns the interactor result into either a
 * response message or an RpcException. Create and update first run their descriptors through
 * validators taken from the injected factory. Failed results with code 404 become gRPC NotFound
 * and other failures become Internal, while list reports Internal for any failure.
 */
using ixraren.interactions.am.module.handlers.validation;
using ixraren.interactions.am.module.interactors;

using Ixraren.Am;

using FluentValidation;

using Grpc.Core;

using Microsoft.AspNetCore.Authorization;

namespace ixraren.interactions.am.module.handlers.grpc;

public class AccessLevelsManagementService : LevelsManagement.LevelsManagementBase
{
    private readonly ILogger _logger;
    private readonly LevelsInteractor _levelInteractor;
    /// <summary>
    /// Supplies a FluentValidation validator for each descriptor type; create and update look one
    /// up on every call instead of holding validators in fields.
    /// </summary>
    private readonly IValidatorFactory _validationFactory;

    public AccessLevelsManagementService(ILogger<AccessLevelsManagementService> logger, 
                                         IValidatorFactory validationFactory,
                                         LevelsInteractor levelInteractor)
    {
        _logger = logger;
        _validationFactory = validationFactory;
        _levelInteractor = levelInteractor;
    }

    [Authorize(Policy = "Write")]
    public override async Task<CreateLevelsResponse> CreateLevels(CreateLevelRequest request, ServerCallContext context)
    {
        // Validation runs before the interactor call, so the interactor sees the descriptor only
        // once this step has returned.
        var validator = _validationFactory.GetValidator<AccessLevelDescriptor>();
        validator.ValidateAndThrowRpc(request.AccessLevel);

        var result = await _levelInteractor.CreateLevel(request.AccessLevel, context.CancellationToken);
        // Success alone is not enough: a null Model also falls through to the error branch, where
        // ResultCode picks the status.
        if (result.Success && result.Model != null)
        {
            var response = new CreateLevelsResponse
            {
                AccessLevel = result.Model
            };
            return response;
        }
        else
        {
            // Maps the HTTP-style result code onto a gRPC status: 404 becomes NotFound, and any
            // other code, for example 500 or 409, becomes Internal.
            Status status = result.ResultCode switch
            {
                StatusCodes.Status404NotFound => new Status(StatusCode.NotFound, "Not found access level"),
                _ => new Status(StatusCode.Internal, "Update access level failed")
            };
            throw new RpcException(status);
        }
    }

    [Authorize(Policy = "Write")]
    public override async Task<DeleteLevelsResponse> DeleteLevels(DeleteLevelsRequest request, ServerCallContext context)
    {
        // Every id string is parsed up front with Guid.Parse, so one string that is not a GUID
        // ends the call with the parse exception before the interactor is reached.
        var ids = request.Ids.Select(x => Guid.Parse(x)).ToArray();

        var result = await _levelInteractor.DeleteLevel(ids, context.CancellationToken);
        if (result.Success && result.Model != null)
        {
            var response = new DeleteLevelsResponse();
            // The levels the interactor returns are copied into the repeated Levels field of the
            // response.
            response.Levels.AddRange(result.Model);
            return response;
        }
        else
        {
            Status status = result.ResultCode switch
            {
                StatusCodes.Status404NotFound => new Status(StatusCode.NotFound, "Not found access level"),
                _ => new Status(StatusCode.Internal, "Delete access level failed")
            };
            throw new RpcException(status);
        }
    }

    [Authorize(Policy = "Read")]
    public override async Task<GetLevelsResponse> GetLevels(GetLevelRequest request, ServerCallContext context)
    {
        // The Id is parsed the same way as the delete ids; a string that is not a GUID fails here,
        // before any lookup.
        var result = await _levelInteractor.GetLevel(Guid.Parse(request.Id), context.CancellationToken);
        if (result.Success && result.Model != null)
        {
            var response = new GetLevelsResponse { AccessLevel = result.Model };
            return response;
        }
        else
        {
            Status status = result.ResultCode switch
            {
                StatusCodes.Status404NotFound => new Status(StatusCode.NotFound, "Not found access level"),
                _ => new Status(StatusCode.Internal, "Get access level failed")
            };
            throw new RpcException(status);
        }
    }

    [Authorize(Policy = "Read")]
    public override async Task<ListLevelsResponse> ListLevels(ListLevelsRequest request, ServerCallContext context)
    {
        // The request is passed through unchanged, and the interactor's model is already a
        // ListLevelsResponse, so it is returned directly.
        var result = await _levelInteractor.ListLevel(request, context.CancellationToken);
        if (result.Success && result.Model != null)
        {
            return result.Model;
        }
        else
        {
            // Unlike the other calls, every list failure is reported as Internal whatever the
            // ResultCode.
            throw new RpcException(new Status(StatusCode.Internal, "Receiving intervals failed"));
        }
    }

    [Authorize(Policy = "Write")]
    public override async Task<UpdateLevelsResponse> UpdateLevels(UpdateLevelsRequest request, ServerCallContext context)
    {
        // All packets are validated before the single UpdateLevel call, so the interactor runs
        // only after the loop has passed over every packet.
        foreach (var r in request.AccessLevelsPackets)
        {
            // AccessLevel is optional in a packet; when present it is checked with the
            // AccessLevelDescriptorNoLinks validator rather than the full descriptor validator
            // used by create.
            if (r.AccessLevel != null)
            {
                var validator = _validationFactory.GetValidator<AccessLevelDescriptorNoLinks>();
                validator.ValidateAndThrowRpc(r.AccessLevel);
            }
            // The null-conditional access hands null to ValidateCollection when the packet has no
            // Added or Removed part, and each list gets its own AccessPointDescriptor validator.
            ValidationExtensions.ValidateCollection(r.Added?.AccessPoints, _validationFactory.GetValidator<AccessPointDescriptor>());
            ValidationExtensions.ValidateCollection(r.Removed?.AccessPoints, _validationFactory.GetValidator<AccessPointDescriptor>());
        }

        var result = await _levelInteractor.UpdateLevel(request, context.CancellationToken);
        if (result.Success)
        {
            var response = new UpdateLevelsResponse();
            response.AccessLevels.AddRange(result.Model);
            return response;
        }
        else
        {
            // Uses the same mapping as the other calls: a 404 result code gives NotFound and any
            // other failure code gives Internal.
            Status status = result.ResultCode switch
            {
                StatusCodes.Status404NotFound => new Status(StatusCode.NotFound, "Not found access level"),
                _ => new Status(StatusCode.Internal, "Update access level failed")
            };
            throw new RpcException(status);
        }
    }
}
