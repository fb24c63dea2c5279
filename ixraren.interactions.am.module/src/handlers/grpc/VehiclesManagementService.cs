/*
 * Serves the gRPC endpoints that create, delete, read, list and update vehicles, each behind a
 * "Read" or "Write" authorization policy. Create and update check vehicle descriptors with a
 * FluentValidation validator from the factory, then call VehiclesInteractor with the call's
 * cancellation token. Results are copied into the generated response types. A failed result with
 * code 404 becomes a NotFound RpcException, and any other failure becomes Internal; listing always
 * reports Internal.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Ixraren.Am;


using ixraren.interactions.am.module.handlers.validation;
using ixraren.interactions.am.module.interactors;

using AutoMapper;

using FluentValidation;

using Grpc.Core;

using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;

namespace ixraren.interactions.am.module.handlers.grpc;

public class VehiclesManagementService : VehiclesManagement.VehiclesManagementBase
{
    private readonly ILogger _logger;
    private readonly IValidatorFactory _validationFactory;
    private readonly VehiclesInteractor _vehiclesInteractor;

    public VehiclesManagementService(ILogger<VehiclesManagementService> logger, 
        IValidatorFactory validationFactory,
        VehiclesInteractor vehiclesInteractor)
    {
        _logger = logger;
        _vehiclesInteractor = vehiclesInteractor;
        _validationFactory = validationFactory;
    }
    
    [Authorize(Policy = "Write")]
    public override async Task<CreateVehicleResponse> CreateVehicle(CreateVehicleRequest request,
        ServerCallContext context)
    {
        // Validation runs first, so the interactor is called only if ValidateAndThrowRpc returns
        // normally.
        _validationFactory.GetValidator<VehicleDescriptor>().ValidateAndThrowRpc(request.Vehicle);
        var result = await _vehiclesInteractor.CreateVehicle(request.Vehicle, context.CancellationToken);
        // A successful result with a null Model still falls through to the throw.
        if (result is { Success: true, Model: not null })
            return new CreateVehicleResponse {Vehicle = result.Model};
 
        // Only 404 maps to NotFound; any other code maps to Internal with the same message used by
        // every vehicle method.
        throw result.ResultCode switch
        {
            404 => new RpcException(new Status(StatusCode.NotFound, "Not found vehicle")),
            _ => new RpcException(new Status(StatusCode.Internal, "Update vehicle failed"))
        };        
    }
    
    [Authorize(Policy = "Write")]
    public override async Task<DeleteVehiclesResponse> DeleteVehicles(DeleteVehiclesRequest request, ServerCallContext context)
    {
        // Each id goes through Guid.Parse, so one malformed id throws FormatException before any
        // vehicle is deleted.
        var vehicleIds = request.Ids.Select(x=>Guid.Parse(x)).ToArray();
        var result = await _vehiclesInteractor.DeleteVehicles(vehicleIds, context.CancellationToken);
        if (result.Success && result.Model != null)
        {
            var response = new DeleteVehiclesResponse();
            response.Vehicles.AddRange(result.Model);
            return response;
        }
        
        throw result.ResultCode switch
        {
            404 => new RpcException(new Status(StatusCode.NotFound, "Not found vehicle")),
            _ => new RpcException(new Status(StatusCode.Internal, "Update vehicle failed"))
        };
    }
    
    [Authorize(Policy = "Read")]
    public override async Task<GetVehicleResponse> GetVehicle(GetVehicleRequest request, ServerCallContext context)
    {
        // A malformed id throws FormatException here rather than producing a NotFound status.
        var result = await _vehiclesInteractor.GetVehicle(Guid.Parse(request.Id), context.CancellationToken);
        if (result is {Success: true, Model: not null })
        {
            var response = new GetVehicleResponse();
            response.Vehicle = result.Model;
            return response;
        }
        
        throw result.ResultCode switch
        {
            404 => new RpcException(new Status(StatusCode.NotFound, "Not found vehicle")),
            _ => new RpcException(new Status(StatusCode.Internal, "Update vehicle failed"))
        };
    }
    
    [Authorize(Policy = "Read")]
    public override async Task<ListVehiclesResponse> ListVehicles(ListVehiclesRequest request,
        ServerCallContext context)
    {
        // The interactor returns the finished ListVehiclesResponse, which goes back to the caller
        // unchanged.
        var result = await _vehiclesInteractor.ListVehicles(request, context.CancellationToken);
        if (result is { Success: true, Model: not null })
            return result.Model;

        throw new RpcException(new Status(StatusCode.Internal, "Receiving vehicles failed"));
    }

    [Authorize(Policy = "Write")]
    public override async Task<UpdateVehiclesResponse> UpdateVehicles(UpdateVehiclesRequest request, ServerCallContext context)
    {
        // All packets are validated before the update, so one invalid vehicle stops the whole
        // batch.
        foreach (var packet in request.VehiclePackets)
        {
            // Packets without a vehicle are skipped; those with one use the full VehicleDescriptor
            // validator, the same one used on create.
            if (packet.Vehicle != null)
                _validationFactory.GetValidator<VehicleDescriptor>().ValidateAndThrowRpc(packet.Vehicle);
        }

        var result = await _vehiclesInteractor.UpdateVehicles(request, context.CancellationToken);
        // Only Success is tested before the model is copied into the response.
        if (result.Success)
        {
            var response = new UpdateVehiclesResponse();
            response.Vehicles.AddRange(result.Model);
            return response;
        }
        
        throw result.ResultCode switch
        {
            404 => new RpcException(new Status(StatusCode.NotFound, "Not found vehicle")),
            _ => new RpcException(new Status(StatusCode.Internal, "Update vehicle failed"))
        };        
    }
}
