/*
 * Serves the timezone shift interval RPCs by handing requests to ShiftIntervalInteractor. Create
 * and update first run the ShiftIntervalDescriptor validator over each interval. The protobuf
 * message, request or parsed GUIDs then go to the interactor, whose result becomes the response.
 * Interactor ResultCode 404 maps to NotFound and other codes to Internal, except in
 * ListTimezoneShiftIntervals, which reports any failure as Internal. Create, delete and update
 * need the "Write" policy, while get and list need "Read".
 */
using ixraren.interactions.am.module.handlers.validation;
using ixraren.interactions.am.module.interactors;
using Ixraren.Am;
using FluentValidation;
using Grpc.Core;
using Microsoft.AspNetCore.Authorization;

namespace ixraren.interactions.am.module.handlers.grpc
{
    public class TimezoneShiftIntervalsManagementService : TimezoneShiftIntervalsManagement.TimezoneShiftIntervalsManagementBase
    {
        private readonly ILogger _logger;
        private readonly ShiftIntervalInteractor _shiftIntervalsInteractor;
        /// <summary>
        /// Resolves a validator per message type on each call; only the create and update RPCs use
        /// it.
        /// </summary>
        private readonly IValidatorFactory _validationFactory;

        public TimezoneShiftIntervalsManagementService(ILogger<TimezoneShiftIntervalsManagementService> logger, IValidatorFactory validationFactory, ShiftIntervalInteractor shiftIntervalsInteractor)
        {
            _logger = logger;

            _validationFactory = validationFactory;
            _shiftIntervalsInteractor = shiftIntervalsInteractor;
        }

        [Authorize(Policy = "Write")]
        public override async Task<CreateTimezoneShiftIntervalResponse> CreateTimezoneShiftInterval(CreateTimezoneShiftIntervalRequest request, ServerCallContext context)
        {
            // There is no mapper here, so the interval is validated and passed to the interactor
            // exactly as received.
            _validationFactory.GetValidator<ShiftIntervalDescriptor>().ValidateAndThrowRpc(request.Interval);

            var result = await _shiftIntervalsInteractor.CreateTimezoneShiftInterval(request.Interval, context.CancellationToken);
            // A result with Success true but a null Model falls through to the error below.
            if (result is { Success: true, Model: not null })
                return new CreateTimezoneShiftIntervalResponse
                {
                    Interval = result.Model
                };

            // 404 becomes NotFound, and any other code becomes Internal.
            throw result.ResultCode switch
            {
                404 => new RpcException(new Status(StatusCode.NotFound, "Not found shift interval")),
                _ => new RpcException(new Status(StatusCode.Internal, "Update shift interval failed"))
            };
        }

        [Authorize(Policy = "Write")]
        public override async Task<DeleteTimezoneShiftIntervalResponse> DeleteTimezoneShiftIntervals(DeleteTimezoneShiftIntervalsRequest request, ServerCallContext context)
        {
            // All ids are parsed up front, so one malformed id throws FormatException before any
            // interval is deleted.
            var ids = request.Ids.Select(x => Guid.Parse(x)).ToArray();

            var result = await _shiftIntervalsInteractor.DeleteTimezoneShiftIntervals(ids, context.CancellationToken);
            if (result is { Success: true, Model: not null })
            {
                var response = new DeleteTimezoneShiftIntervalResponse();
                // The response carries the intervals the interactor returned, in its order.
                response.Intervals.AddRange(result.Model);
                return response;
            }

            throw result.ResultCode switch
            {
                404 => new RpcException(new Status(StatusCode.NotFound, "Not found shift interval")),
                _ => new RpcException(new Status(StatusCode.Internal, "Update shift interval failed"))
            };
        }

        [Authorize(Policy = "Read")]
        public override async Task<GetTimezoneShiftIntervalResponse> GetTimezoneShiftInterval(GetTimezoneShiftIntervalRequest request, ServerCallContext context)
        {
            // A malformed or empty Id makes Guid.Parse throw FormatException before the lookup.
            var result = await _shiftIntervalsInteractor.GetTimezoneShiftInterval(Guid.Parse(request.Id), context.CancellationToken);
            if (result is { Success: true, Model: not null })
                return new GetTimezoneShiftIntervalResponse
                {
                    Interval = result.Model
                };

            throw result.ResultCode switch
            {
                404 => new RpcException(new Status(StatusCode.NotFound, "Not found shift interval")),
                _ => new RpcException(new Status(StatusCode.Internal, "Update shift interval failed"))
            };
        }

        [Authorize(Policy = "Read")]
        public override async Task<ListTimezoneShiftIntervalsResponse> ListTimezoneShiftIntervals(ListTimezoneShiftIntervalsRequest request, ServerCallContext context)
        {
            // The raw request is passed through, so any filter or paging it carries is interpreted
            // by the interactor.
            var result = await _shiftIntervalsInteractor.ListTimezoneShiftIntervals(request, context.CancellationToken);
            if (result is { Success: true, Model: not null })
                return result.Model;

            // ResultCode is not checked here, so a 404 from the interactor is also reported as
            // Internal.
            throw new RpcException(new Status(StatusCode.Internal, "Receiving shift intervals failed"));
        }

        [Authorize(Policy = "Write")]
        public override async Task<UpdateTimezoneShiftIntervalsResponse> UpdateTimezoneShiftIntervals(UpdateTimezoneShiftIntervalsRequest request, ServerCallContext context)
        {
            // Every interval is checked before the interactor is called. If a validator throws,
            // the first rejected interval ends the call and no update is sent.
            foreach(var interval in request.Intervals)
                _validationFactory.GetValidator<ShiftIntervalDescriptor>().ValidateAndThrowRpc(interval);

            // The whole request, not only the validated intervals, goes to the interactor.
            var result = await _shiftIntervalsInteractor.UpdateTimezoneShiftIntervals(request, context.CancellationToken);
            if (result is { Success: true})
            {
                var response = new UpdateTimezoneShiftIntervalsResponse();
                // The response lists the intervals returned by the interactor.
                response.Intervals.AddRange(result.Model);
                return response;
            }

            throw result.ResultCode switch
            {
                404 => new RpcException(new Status(StatusCode.NotFound, "Not found shift interval")),
                _ => new RpcException(new Status(StatusCode.Internal, "Update shift interval failed"))
            };
        }
    }
}
