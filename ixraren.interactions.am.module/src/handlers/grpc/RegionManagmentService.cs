/*
 * Exposes region management over gRPC. Each RPC maps or validates the protobuf request, passes it
 * or parsed GUIDs to RegionInteractor, and turns the interactor result into a response. A result
 * counts as success only when Success is true and Model is non-null. Failures become an
 * RpcException: ResultCode 404 becomes NotFound, and any other code becomes Internal. Writes need
 * the "Write" policy and reads the "Read" policy. UpdateRegions flattens its packets into a single
 * array of RegionOutput models before making one interactor call.
 */
using ixraren.interactions.am.module.handlers.validation;
using ixraren.interactions.am.module.interactors;
using Ixraren.Am;
using AutoMapper;
using FluentValidation;
using Google.Protobuf.Collections;
using Grpc.Core;
using Microsoft.AspNetCore.Authorization;

namespace ixraren.interactions.am.module.handlers.grpc
{
    public class RegionManagmentService : RegionManagement.RegionManagementBase
    {
        private readonly ILogger _logger;
        private readonly RegionInteractor _regionsInteractor;
        /// <summary>
        /// Supplies FluentValidation validators per message type on each call; only CreateRegions
        /// and UpdateRegions use it.
        /// </summary>
        private readonly IValidatorFactory _validationFactory;
        private readonly PeopleInteractor _peopleInteractor;
        /// <summary>
        /// Maps protobuf requests into the data-layer RegionFilterOptions and RegionOutput models;
        /// interactor results are returned without mapping back.
        /// </summary>
        private readonly IMapper _mapper;

        public RegionManagmentService(ILogger<RegionManagmentService> logger, IValidatorFactory validationFactory, RegionInteractor regionsInteractor, PeopleInteractor peopleInteractor, IMapper mapper)
        {
            _logger = logger;

            _validationFactory = validationFactory;
            _regionsInteractor = regionsInteractor;
            _peopleInteractor = peopleInteractor;
            _mapper = mapper;
        }

        [Authorize(Policy = "Read")]
        public override async Task<ListRegionsResponse> ListRegions(ListRegionsRequest request, ServerCallContext context)
        {
            // The whole request is mapped, so any filter or paging fields reach the interactor
            // only through the mapper configuration.
            var filter = _mapper.Map<data.am.module.models.RegionFilterOptions>(request);
            var result = await _regionsInteractor.ListRegions(filter, context.CancellationToken);
            // A successful result whose Model is null still falls through to the Internal error
            // below.
            if (result is { Success: true, Model: not null })
                return result.Model;

            // No ResultCode is inspected here, so even a 404 from the interactor surfaces as
            // Internal.
            throw new RpcException(new Status(StatusCode.Internal, "Receiving regions failed"));
        }

        [Authorize(Policy = "Read")]
        public override async Task<GetRegionsResponse> GetRegions(GetRegionsRequest request, ServerCallContext context)
        {
            // An empty or malformed Id makes Guid.Parse throw FormatException before the
            // interactor is called.
            var result = await _regionsInteractor.GetRegion(Guid.Parse(request.Id), context.CancellationToken);
            if (result is { Success: true, Model: not null })
                return new GetRegionsResponse
                { 
                    Region = result.Model
                }; 

            // 404 is the only code given its own status; any other value becomes Internal with a
            // generic message.
            throw result.ResultCode switch
            {
                404 => new RpcException(new Status(StatusCode.NotFound, "Region not found")),
                _ => new RpcException(new Status(StatusCode.Internal, "Get region failed"))
            };
        }

        [Authorize(Policy = "Write")]
        public override async Task<CreateRegionsResponse> CreateRegions(CreateRegionsRequest request, ServerCallContext context)
        {
            // The RegionDescriptor validator runs before mapping; if it throws, nothing is sent to
            // CreateRegion.
            _validationFactory.GetValidator<RegionDescriptor>().ValidateAndThrowRpc(request.Region);

            // The descriptor becomes the same RegionOutput model that UpdateRegions sends.
            var valueToSend = _mapper.Map<data.am.module.models.RegionOutput>(request.Region);
            var result = await _regionsInteractor.CreateRegion(valueToSend, context.CancellationToken);
            if (result is { Success: true, Model: not null })
                return new CreateRegionsResponse
                {
                    Region = result.Model
                };
            throw result.ResultCode switch
            {
                404 => new RpcException(new Status(StatusCode.NotFound, "Region not found")),
                _ => new RpcException(new Status(StatusCode.Internal, "Create region failed"))
            };
        }

        [Authorize(Policy = "Write")]
        public override async Task<UpdateRegionsResponse> UpdateRegions(UpdateRegionsRequest request, ServerCallContext context)
        {
            // All packets are checked before any mapping, so a throwing validator stops the whole
            // batch before the interactor call. A packet's own Region is checked without links,
            // while its added and removed regions are checked as full descriptors.
            foreach (var packet in request.RegionPackets)
            {
                if (packet.Region != null)
                    _validationFactory.GetValidator<RegionDescriptorNoLinks>().ValidateAndThrowRpc(packet.Region);
                // Added or Removed may be absent, in which case the null-conditional hands null to
                // ValidateCollection.
                ValidationExtensions.ValidateCollection(packet.Added?.Regions, _validationFactory.GetValidator<RegionDescriptor>());
                // Removed regions are only validated here; the array built below takes nothing
                // from packet.Removed.
                ValidationExtensions.ValidateCollection(packet.Removed?.Regions, _validationFactory.GetValidator<RegionDescriptor>());

            }

            // Only packets that carry a full Region update its fields; a packet that names its
            // region by Guid leaves them as stored. The regions added to a packet are sent with
            // that region as their parent, so packet.Guid must hold a valid GUID, or Guid.Parse
            // throws.
            var regions = request.RegionPackets.SelectMany(packet => (packet.ModelCase switch
            {
                UpdateRegionsRequest.Types.RegionUpdatePacket.ModelOneofCase.Region => [_mapper.Map<data.am.module.models.RegionOutput>(packet.Region)],
                _ => Array.Empty<data.am.module.models.RegionOutput>()
            }).Concat((packet.Added?.Regions ?? []).Select(added => _mapper.Map<data.am.module.models.RegionOutput>(added) with
            {
                ParentId = Guid.Parse(packet.ModelCase == UpdateRegionsRequest.Types.RegionUpdatePacket.ModelOneofCase.Region ? packet.Region.Id : packet.Guid)
            }))).ToArray();

            // Example: one packet holding region R with added regions A1 and A2 yields [R, A1 with
            // ParentId R.Id, A2 with ParentId R.Id]. A second packet's entries follow in request
            // order, and a request with no packets sends an empty array.
            var result = await _regionsInteractor.UpdateRegions(regions, context.CancellationToken);
            if (result is { Success: true, Model: not null })
            {
                var response = new UpdateRegionsResponse();
                // The response lists the regions the interactor returned, not the ones that were
                // sent.
                response.Regions.AddRange(result.Model);
                return response;
            }

            throw result.ResultCode switch
            {
                404 => new RpcException(new Status(StatusCode.NotFound, "Region not found")),
                _ => new RpcException(new Status(StatusCode.Internal, "Update regions failed"))
            };
        }

        [Authorize(Policy = "Write")]
        public override async Task<DeleteRegionsResponse> DeleteRegions(DeleteRegionsRequest request, ServerCallContext context)
        {
            // Every id is parsed before the call, so one malformed id throws FormatException and
            // nothing reaches DeleteRegions.
            var ids = request.Ids.Select(x => Guid.Parse(x)).ToArray();

            var result = await _regionsInteractor.DeleteRegions(ids, context.CancellationToken);
            if (result is { Success: true, Model: not null })
            {
                var response = new DeleteRegionsResponse();
                response.Regions.AddRange(result.Model);
                return response;
            }

            throw result.ResultCode switch
            {
                404 => new RpcException(new Status(StatusCode.NotFound, "Region not found")),
                _ => new RpcException(new Status(StatusCode.Internal, "Delete regions failed"))
            };
        }

        [Authorize(Policy = "Read")]
        public override async Task StreamRegions(StreamRegionsRequest request, IServerStreamWriter<StreamRegionsResponse> responseStream, ServerCallContext context)
        {
            var filter = _mapper.Map<data.am.module.models.RegionFilterOptions>(request);
            // Uses the same query as ListRegions, but only the region list is sent, as one stream
            // message.
            var result = await _regionsInteractor.ListRegions(filter, context.CancellationToken);
            // On failure nothing is written and nothing is thrown, so the call ends normally with
            // an empty stream.
            if (result is { Success: true, Model: not null })
            {
                var response = new StreamRegionsResponse();
                response.Regions.AddRange(result.Model.Regions);
                await responseStream.WriteAsync(response);
            }
        }

        [Authorize(Policy = "Read")]
        public override async Task<GetPersonRegionResponse> GetPersonRegion(GetPersonRegionRequest request, ServerCallContext context)
        {
            // The protobuf request goes to the interactor as is, without mapping or validation.
            var result = await _regionsInteractor.GetPersonRegion(request, context.CancellationToken);
            if (result is { Success: true, Model: not null })
                return result.Model;

            throw result.ResultCode switch
            {
                404 => new RpcException(new Status(StatusCode.NotFound, "Region for the person not found")),
                _ => new RpcException(new Status(StatusCode.Internal, "Get region for the person failed"))
            };
        }

        [Authorize(Policy = "Read")]
        public override async Task<ListPeopleInRegionResponse> ListPeopleInRegion(ListPeopleInRegionRequest request, ServerCallContext context)
        {
            // Like GetPersonRegion, this passes the raw request through and returns the
            // interactor's response message directly.
            var result = await _regionsInteractor.ListPeopleInRegion(request, context.CancellationToken);
            if (result is { Success: true, Model: not null })
                return result.Model;
            throw result.ResultCode switch
            {
                404 => new RpcException(new Status(StatusCode.NotFound, "Region for the person not found")),
                _ => new RpcException(new Status(StatusCode.Internal, "Get region for the person failed"))
            };
        }

        [Authorize(Policy = "Read")]
        public override async Task ListPeopleInRegionEx(ListPeopleInRegionRequest request, IServerStreamWriter<ListPeopleInRegionExResponse> responseStream, ServerCallContext context)
        {
            var result = await _regionsInteractor.ListPeopleInRegionEx(request, context.CancellationToken);

            if (!result.Success && result.Model == null)
                throw result.ResultCode switch
                {
                    404 => new RpcException(new Status(StatusCode.NotFound, "Region for the person not found")),
                    _ => new RpcException(new Status(StatusCode.Internal, "Get region for the person failed"))
                };

            // A missing page token is replaced by one with offset 0, page size 0 and size 50,
            // which matches the chunk size used below.
            result.Model.Token ??= new PageToken
            {
                PageOffset = 0,
                PageSize = 0,
                Size = 50
            };

            // The same token object is attached to every chunk; it is not advanced per message.
            var token = result.Model.Token;

            var people = result.Model.People;
            // Chunk(50) splits the people into messages of at most 50 each. For example, 120
            // people go out as 50, 50 and 20, and an empty list writes nothing.
            foreach (var part in people.Chunk(50))
            {
                var response = new ListPeopleInRegionExResponse();
                response.Token = token;
                response.People.AddRange(part);
                await responseStream.WriteAsync(response);
            }
        }

        [Authorize(Policy = "Read")]
        public override async Task<ListPeopleRegionResponse> ListPeopleRegion(ListPeopleRegionRequest request, ServerCallContext context)
        {
            // The raw request is passed through, and 404 is reported with the same person-region
            // message as the other person lookups.
            var result = await _regionsInteractor.ListPeopleRegion(request, context.CancellationToken);
            if (result is { Success: true, Model: not null })
                return result.Model;

            throw result.ResultCode switch
            {
                404 => new RpcException(new Status(StatusCode.NotFound, "Region for the person not found")),
                _ => new RpcException(new Status(StatusCode.Internal, "Get region for the person failed"))
            };
        }
    }
}
