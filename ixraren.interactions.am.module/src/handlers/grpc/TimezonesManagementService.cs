/*
 * Serves the gRPC endpoints that create, delete, read, list and update timezones, each behind a
 * "Read" or "Write" authorization policy. Write calls first check incoming descriptors with
 * FluentValidation validators from the factory, then pass the request to TimezoneInteractor with
 * the call's cancellation token. The interactor's result is copied into the generated response
 * type. On failure, a result code of 404 becomes a NotFound RpcException and any other code
 * becomes Internal.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;

using Ixraren.Am;



using ixraren.interactions.am.module.handlers.validation;
using ixraren.interactions.am.module.interactors;
using ixraren.lib.bl;

using AutoMapper;

using FluentValidation;

using Grpc.Core;

using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;

namespace ixraren.interactions.am.module.handlers.grpc;

public class TimezonesManagementService : TimezonesManagement.TimezonesManagementBase
{
    private readonly ILogger _logger;
    private readonly TimezoneInteractor _timezonesInteractor;
    private readonly IValidatorFactory _validationFactory;

    public TimezonesManagementService(ILogger<TimezonesManagementService> logger, 
        IValidatorFactory validationFactory,
        TimezoneInteractor timezonesInteractor)
    {
        _logger = logger;
        _validationFactory = validationFactory;
        _timezonesInteractor = timezonesInteractor;
    }
    
    [Authorize(Policy = "Write")]
    public override async Task<CreateTimezoneResponse> CreateTimezone(CreateTimezoneRequest request,
        ServerCallContext context)
    {
        // Validation runs before the interactor, so the timezone is created only if
        // ValidateAndThrowRpc returns normally.
        _validationFactory.GetValidator<TimezoneDescriptor>().ValidateAndThrowRpc(request.Timezone);
        var result = await _timezonesInteractor.CreateTimezone(request.Timezone, context.CancellationToken);
        // Both Success and a non-null Model are required; a successful result without a model
        // falls through to the throw below.
        if (result is { Success: true, Model: not null })
            return new CreateTimezoneResponse {Timezone = result.Model};
 
        // Only 404 maps to NotFound; every other code, including that of a successful result with
        // no model, maps to Internal.
        throw result.ResultCode switch
        {
            404 => new RpcException(new Status(StatusCode.NotFound, "Not found timezone")),
            _ => new RpcException(new Status(StatusCode.Internal, "Update timezone failed"))
        };        
    }
    
    [Authorize(Policy = "Write")]
    public override async Task<DeleteTimezoneResponse> DeleteTimezones(DeleteTimezonesRequest request, ServerCallContext context)
    {
        // Guid.Parse throws FormatException on a malformed id before the interactor runs, so the
        // caller gets that exception rather than a NotFound or Internal status.
        var timezoneIds = request.Ids.Select(x=>Guid.Parse(x)).ToArray();
        var result = await _timezonesInteractor.DeleteTimezones(timezoneIds, context.CancellationToken);
        if (result.Success && result.Model != null)
        {
            var response = new DeleteTimezoneResponse();
            // The deleted timezones that the interactor returns are copied into the response's
            // repeated field.
            response.Timezones.AddRange(result.Model);
            return response;
        }
        
        throw result.ResultCode switch
        {
            404 => new RpcException(new Status(StatusCode.NotFound, "Not found timezone")),
            _ => new RpcException(new Status(StatusCode.Internal, "Update timezone failed"))
        };
    }
    
    [Authorize(Policy = "Read")]
    public override async Task<GetTimezoneResponse> GetTimezone(GetTimezoneRequest request, ServerCallContext context)
    {
        // The id is parsed here, so a malformed id fails before any lookup.
        var result = await _timezonesInteractor.GetTimezone(Guid.Parse(request.Id), context.CancellationToken);
        if (result is {Success: true, Model: not null })
        {
            var response = new GetTimezoneResponse();
            response.Timezone = result.Model;
            return response;
        }
        
        throw result.ResultCode switch
        {
            404 => new RpcException(new Status(StatusCode.NotFound, "Not found timezone")),
            _ => new RpcException(new Status(StatusCode.Internal, "Update timezone failed"))
        };
    }
    
    [Authorize(Policy = "Read")]
    public override async Task<ListTimezonesResponse> ListTimezones(ListTimezonesRequest request,
        ServerCallContext context)
    {
        // The interactor gets the whole request, including its filtering and sorting fields, and
        // already builds the final ListTimezonesResponse, which is returned unchanged.
        var result = await _timezonesInteractor.ListTimezones(request, context.CancellationToken);
        if (result is { Success: true, Model: not null })
            return result.Model;

        // Listing has no NotFound mapping; every failure becomes Internal.
        throw new RpcException(new Status(StatusCode.Internal, "Receiving timezones failed"));
    }

    [Authorize(Policy = "Write")]
    public override async Task<UpdateTimezonesResponse> UpdateTimezones(UpdateTimezonesRequest request, ServerCallContext context)
    {
        // Every packet is validated before the update, so the first invalid packet throws and
        // nothing reaches the interactor.
        foreach (var packet in request.TimezonePackets)
        {
            // A packet's timezone is optional and is checked with the NoLinks validator variant,
            // not the full descriptor validator used on create.
            if (packet.Timezone != null)
                _validationFactory.GetValidator<TimezoneDescriptorNoLinks>().ValidateAndThrowRpc(packet.Timezone);

            // When Added is null, ScheduleCase is null and matches no case; a collection with no
            // schedule set also matches no case, so no validation runs for it.
            switch (packet.Added?.ScheduleCase)
            {
                case UpdateTimezonesRequest.Types.TimezoneCollections.ScheduleOneofCase.WeeklySchedule:
                    _validationFactory.GetValidator<WeeklyScheduleDescriptor>().ValidateAndThrowRpc(packet.Added.WeeklySchedule);
                    break;
                case UpdateTimezonesRequest.Types.TimezoneCollections.ScheduleOneofCase.ShiftSchedule:
                    _validationFactory.GetValidator<ShiftScheduleDescriptor>().ValidateAndThrowRpc(packet.Added.ShiftSchedule);
                    break;
            }
            
            // Removed schedules are validated with the same per-kind validators as added ones.
            switch (packet.Removed?.ScheduleCase)
            {
                case UpdateTimezonesRequest.Types.TimezoneCollections.ScheduleOneofCase.WeeklySchedule:
                    _validationFactory.GetValidator<WeeklyScheduleDescriptor>().ValidateAndThrowRpc(packet.Removed.WeeklySchedule);
                    break;
                case UpdateTimezonesRequest.Types.TimezoneCollections.ScheduleOneofCase.ShiftSchedule:
                    _validationFactory.GetValidator<ShiftScheduleDescriptor>().ValidateAndThrowRpc(packet.Removed.ShiftSchedule);
                    break;
            }
        }

        var result = await _timezonesInteractor.UpdateTimezones(request, context.CancellationToken);
        // Only Success is tested here; Model is copied as returned.
        if (result.Success)
        {
            var response = new UpdateTimezonesResponse();
            response.Timezones.AddRange(result.Model);
            return response;
        }
        
        throw result.ResultCode switch
        {
            404 => new RpcException(new Status(StatusCode.NotFound, "Not found timezone")),
            _ => new RpcException(new Status(StatusCode.Internal, "Update timezone failed"))
        };        
    }
}
