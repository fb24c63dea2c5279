/*
 * Exposes configuration read, stream, delete and save operations over gRPC, each passing the
 * request and the call's cancellation token to ConfigurationsInteractor. Reads need the "Read"
 * policy and changes need the "Write" policy. Interactor results carry Success, Model and
 * ResultCode. The unary read and save turn a failed result into an RpcException, with code 404
 * becoming NotFound and any other code Internal.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixraren.Em;
using ixraren.interactions.em.module.interactors;
using ixraren.interactions.em.module.models;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Microsoft.AspNetCore.Authorization;

namespace ixraren.interactions.em.module.handlers
{
    public class EventManagerConfigurationService: EventManagerConfiguration.EventManagerConfigurationBase
    {

        private readonly ConfigurationsInteractor _interactor;
        public EventManagerConfigurationService(ConfigurationsInteractor interactor)
        {
            _interactor = interactor;
        }

        [Authorize (Policy = "Read")]
        public override async Task<ConfigurationResponse> GetConfiguration(ConfigurationRequest request, ServerCallContext context)
        {
            var result = await _interactor.GetConfiguration(request, context.CancellationToken);
            // The null-conditional makes a null Model compare false, so it takes the error path;
            // any non-null array, even an empty one, passes and yields a reply with zero
            // configurations.
            if (result.Success && result.Model?.Length >= 0)
            {
                var response = new ConfigurationResponse();
                response.Configurations.AddRange(result.Model);
                return response;
            }

            RpcException exception;
            // Only 404 is singled out; every other code, such as 400 or 409, is reported as
            // Internal.
            if (result.ResultCode == 404)
            {
                exception = new RpcException(new Status(StatusCode.NotFound, "Not found configuration"));
            }
            else
            {
                exception = new RpcException(new Status(StatusCode.Internal, "Get configuration failed"));
            }
            throw exception;
        }

        [Authorize (Policy = "Read")]
        public override async Task StreamConfigurations(ConfigurationRequest request, IServerStreamWriter<ConfigurationResponse> responseStream, ServerCallContext context)
        {
            // Each item the interactor yields becomes one ConfigurationResponse, written in the
            // order it arrives.
            await foreach (Option<ConfigurationDescriptor[]> result in _interactor.StreamConfigurations(request, context.CancellationToken))
            {
                // Failed items are skipped without writing anything or ending the stream, so the
                // client sees only the successful batches.
                if (result.Success)
                {
                    var response = new ConfigurationResponse();;
                    response.Configurations.AddRange(result.Model);
                    await responseStream.WriteAsync(response);
                }
            }


        }

        [Authorize (Policy = "Write")]
        public override async Task<Empty> DeleteConfiguration(DeleteConfigurationRequest request, ServerCallContext context)
        {
            
            // The interactor's result is not examined; the call returns Empty once the
            // interactor's task completes.
            await _interactor.DeleteConfiguration(request, context.CancellationToken);
            
            return new Empty();
        }

        [Authorize (Policy = "Write")]
        public override async Task<SaveConfigurationResponse> SaveConfiguration(SaveConfigurationRequest request, ServerCallContext context)
        {
            var result = await _interactor.SaveConfiguration(request.Configuration, context.CancellationToken);
            // A successful result with a null Model still falls through to the error mapping
            // below.
            if (result.Success && result.Model != null)
            {
                return new SaveConfigurationResponse
                {
                    Configuration = result.Model
                };
            }
            
            RpcException exception;
            if (result.ResultCode == 404)
            {
                exception = new RpcException(new Status(StatusCode.NotFound, "Not found configuration"));
            }
            else
            {
                exception = new RpcException(new Status(StatusCode.Internal, "Save configuration failed"));
            }
            throw exception;
        }
    }
}
