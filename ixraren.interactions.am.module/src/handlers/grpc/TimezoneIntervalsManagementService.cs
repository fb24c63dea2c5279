/*
 * Exposes create, delete, get, list and update of timezone intervals as gRPC calls, with reads
 * under the Read policy and changes under the Write policy. Each call passes its request data and
 * the call's cancellation token to IntervalInteractor. It then turns the returned result into
 * either a response message or an RpcException. Create and update run each IntervalDescriptor
 * through a validator from the injected factory before the interactor is called. Failed results
 * with code 404 become gRPC NotFound and other failures become Internal, while list reports
 * Internal for any failure.
 */
using ixraren.interactions.am.module.handlers.validation;
using ixraren.interactions.am.module.interactors;
using ixraren.interactions.am.module.models;

using Ixraren.Am;

using FluentValidation;

using Grpc.Core;

using Microsoft.AspNetCore.Authorization;

namespace ixraren.interactions.am.module.handlers.grpc;

public class TimezoneIntervalsManagementService : TimezoneIntervalsManagement.TimezoneIntervalsManagementBase
{
    private readonly ILogger _logger;
    private readonly IValidatorFactory _validationFactory;
    private readonly IntervalInteractor _intervalsInteractor;

    public TimezoneIntervalsManagementService(
        ILogger<TimezoneIntervalsManagementService> logger,
        IValidatorFactory validationFactory,
        IntervalInteractor intervalsInteractor)
    {
        _logger = logger;
        _validationFactory = validationFactory;
        _intervalsInteractor = intervalsInteractor;
    }

    [Authorize(Policy = "Write")]
    public override async Task<CreateTimezoneIntervalResponse> CreateTimezoneInterval(CreateTimezoneIntervalRequest request, ServerCallContext context)
    {
        // The interval is validated before the interactor call, so create proceeds only once this
        // step has returned.
        var validator = _validationFactory.GetValidator<IntervalDescriptor>();
        validator.ValidateAndThrowRpc(request.Interval);

        var result = await _intervalsInteractor.CreateTimezoneInterval(request.Interval, context.CancellationToken);
        // Both Success and a non-null Model are required; otherwise ResultCode picks the status
        // below.
        if (result.Success && result.Model != null)
        {
            var response = new CreateTimezoneIntervalResponse()
            {
                Interval = result.Model
            };
            return response;
        }
        else
        {
            // A 404 result code becomes NotFound, and any other code, such as 500, becomes
            // Internal.
            Status status = result.ResultCode switch
            {
                StatusCodes.Status404NotFound => new Status(StatusCode.NotFound, "Not found interval"),
                _ => new Status(StatusCode.Internal, "Update interval failed")
            };
            throw new RpcException(status);
        }
    }

    [Authorize(Policy = "Write")]
    public override async Task<DeleteTimezoneIntervalResponse> DeleteTimezoneIntervals(DeleteTimezoneIntervalsRequest request, ServerCallContext context)
    {
        // All ids are parsed before the interactor runs, so a single string that is not a GUID
        // makes Guid.Parse throw and the interactor is never called.
        var ids = request.Ids.Select(x => Guid.Parse(x)).ToArray();

        var result = await _intervalsInteractor.DeleteTimezoneIntervals(ids, context.CancellationToken);
        if (result.Success && result.Model != null)
        {
            var response = new DeleteTimezoneIntervalResponse();
            // The intervals the interactor returns are copied into the response's repeated
            // Intervals field.
            response.Intervals.AddRange(result.Model);
            return response;
        }
        else
        {
            Status status = result.ResultCode switch
            {
                StatusCodes.Status404NotFound => new Status(StatusCode.NotFound, "Not found interval"),
                _ => new Status(StatusCode.Internal, "Update interval failed")
            };
            throw new RpcException(status);
        }
    }

    [Authorize(Policy = "Read")]
    public override async Task<GetTimezoneIntervalResponse> GetTimezoneInterval(GetTimezoneIntervalRequest request, ServerCallContext context)
    {
        // Guid.Parse throws on an id that is not a GUID, so such a request fails before any
        // lookup.
        var result = await _intervalsInteractor.GetTimezoneInterval(Guid.Parse(request.Id), context.CancellationToken);
        if (result.Success && result.Model != null)
        {
            var response = new GetTimezoneIntervalResponse
            {
                Interval = result.Model
            };
            return response;
        }
        else
        {
            Status status = result.ResultCode switch
            {
                StatusCodes.Status404NotFound => new Status(StatusCode.NotFound, "Not found interval"),
                _ => new Status(StatusCode.Internal, "Update interval failed")
            };
            throw new RpcException(status);
        }
    }

    [Authorize(Policy = "Read")]
    public override async Task<ListTimezoneIntervalsResponse> ListTimezoneIntervals(ListTimezoneIntervalsRequest request, ServerCallContext context)
    {
        // The interactor builds the ListTimezoneIntervalsResponse itself, and the handler returns
        // it unchanged.
        var result = await _intervalsInteractor.ListTimezoneIntervals(request, context.CancellationToken);
        if (result.Success && result.Model != null)
        {
            return result.Model;
        }
        else
        {
            // Any list failure is reported as Internal, and ResultCode is not consulted here.
            throw new RpcException(new Status(StatusCode.Internal, "Receiving intervals failed"));
        }
    }

    [Authorize(Policy = "Write")]
    public override async Task<UpdateTimezoneIntervalsResponse> UpdateTimezoneIntervals(UpdateTimezoneIntervalsRequest request, ServerCallContext context)
    {
        // Every interval is validated before the single UpdateTimezoneIntervals call, so the
        // interactor runs only after the loop has passed over all of them; an empty list goes
        // straight to the interactor.
        foreach (var r in request.Intervals)
        {
            var validator = _validationFactory.GetValidator<IntervalDescriptor>();
            validator.ValidateAndThrowRpc(r);
        }

        var result = await _intervalsInteractor.UpdateTimezoneIntervals(request, context.CancellationToken);
        if (result.Success)
        {
            var response = new UpdateTimezoneIntervalsResponse();
            response.Intervals.AddRange(result.Model);
            return response;
        }
        else
        {
            // Uses the same mapping as the other calls: 404 gives NotFound, and any other failure
            // code gives Internal.
            Status status = result.ResultCode switch
            {
                StatusCodes.Status404NotFound => new Status(StatusCode.NotFound, "Not found interval"),
                _ => new Status(StatusCode.Internal, "Update interval failed")
            };
            throw new RpcException(status);
        }
    }
}
