/*
 * Serves person records over gRPC by handing each call to the people interactor and turning its
 * result back into a gRPC reply. Write calls check their input with validators from the factory
 * before the interactor runs. Read calls parse string ids into Guids and forward them. A unary
 * call replies only on a successful result, and most also need a non-null model. Otherwise it
 * throws an RpcException: every method except the list call maps a 404 result code to NotFound and
 * any other code to Internal. The two streaming methods write to the response stream as data
 * arrives from the interactor.
 */
using Ixraren.Am;
using ixraren.interactions.am.module.handlers.validation;
using ixraren.interactions.am.module.interactors;
using FluentValidation;
using Microsoft.AspNetCore.Authorization;
using ixraren.interactions.am.module.models;
using Grpc.Core;

namespace ixraren.interactions.am.module.handlers.grpc;

public class PeopleManagementService(
    ILogger<PeopleManagementService> logger,
    PeopleInteractor peopleInteractor,
    IValidatorFactory validationFactory
    ) : PeopleManagement.PeopleManagementBase
{
    private readonly ILogger _logger = logger;
    private readonly PeopleInteractor _peopleInteractor = peopleInteractor;
    private readonly IValidatorFactory _validationFactory = validationFactory;

    [Authorize(Policy = "Write")]
    public override async Task<CreatePeopleResponse> CreatePeople(CreatePeopleRequest request, ServerCallContext context)
    {
        // Validation runs first, ahead of the interactor call.
        _validationFactory.GetValidator<PersonDescriptor>()
            .ValidateAndThrowRpc(request.Person);

        var result = await _peopleInteractor.CreatePerson(request.Person, context.CancellationToken);
        // A successful result with a null model also falls through to the throw below, where its
        // result code picks the status.
        if (result.Success && result.Model != null)
        {
            return new CreatePeopleResponse
            {
                Person = result.Model
            };
        }

        // Only a 404 result code becomes NotFound; any other code becomes Internal.
        throw result.ResultCode switch
        {
            StatusCodes.Status404NotFound => new RpcException(new Status(StatusCode.NotFound, "Not found person")),
            _ => new RpcException(new Status(StatusCode.Internal, "Update person failed")),
        };
    }

    [Authorize(Policy = "Write")]
    public override async Task<DeletePeopleResponse> DeletePeople(DeletePeopleRequest request, ServerCallContext context)
    {
        // Guid.Parse throws FormatException on any malformed id, so one bad entry fails the
        // request before the interactor is called.
        var ids = request.Ids.Select(x => Guid.Parse(x)).ToArray();

        var result = await _peopleInteractor.DeletePeople(ids, context.CancellationToken);
        // The records returned by the interactor are copied into the repeated People field of the
        // reply.
        if (result.Success && result.Model is { } removed)
        {
            var response = new DeletePeopleResponse();
            response.People.AddRange(removed);

            return response;
        }

        throw result.ResultCode switch
        {
            StatusCodes.Status404NotFound => new RpcException(new Status(StatusCode.NotFound, "Not found person")),
            _ => new RpcException(new Status(StatusCode.Internal, "Update person failed")),
        };
    }

    [Authorize(Policy = "Read")]
    public override async Task<GetPersonResponse> GetPeople(GetPersonRequest request, ServerCallContext context)
    {
        // A malformed id throws FormatException here, before any lookup.
        var result = await _peopleInteractor.GetPerson(Guid.Parse(request.Id), context.CancellationToken);
        if (result.Success && result.Model != null)
        {
            return new GetPersonResponse
            {
                Person = result.Model
            };
        }

        throw result.ResultCode switch
        {
            StatusCodes.Status404NotFound => new RpcException(new Status(StatusCode.NotFound, "Not found person")),
            _ => new RpcException(new Status(StatusCode.Internal, "Update persont failed")),
        };
    }

    [Authorize(Policy = "Read")]
    public override async Task GetPeopleEx(GetPeopleExRequest request, IServerStreamWriter<GetPeopleExResponse> responseStream, ServerCallContext context)
    {
        // Ids are sent to the interactor in groups of at most five. For example, 12 ids give
        // chunks of 5, 5 and 2, so three interactor calls and up to three stream messages. An
        // empty id list writes nothing and ends the stream.
        var ids = request.Ids.Select(Guid.Parse).ToArray();
        var chunks = ids.Chunk(5);

        foreach (var chunk in chunks)
        {
            // Each chunk is fetched separately, so a failing chunk throws after earlier chunks
            // have already been written. The client can receive partial data before the error.
            var result = await _peopleInteractor.GetPeopleEx(chunk, context.CancellationToken);
            if (!result.Success)
            {
                throw result.ResultCode switch
                {
                    StatusCodes.Status404NotFound => new RpcException(new Status(StatusCode.NotFound, "Not found people")),
                    _ => new RpcException(new Status(StatusCode.Internal, "Getting people failed")),
                };
            }

            // A successful chunk with a null model writes nothing and the loop moves on.
            if (result.Model is { } people)
            {
                await responseStream.WriteAsync(new GetPeopleExResponse
                {
                    People = { people }
                });
            }
        }
    }

    [Authorize(Policy = "Read")]
    public override async Task<ListPeopleResponse> ListPeople(ListPeopleRequest request, ServerCallContext context)
    {
        // The whole request is passed through, and the interactor's model is already the reply
        // type, so it is returned unchanged.
        var result = await _peopleInteractor.ListPeople(request, context.CancellationToken);
        if (result.Success && result.Model != null)
        {
            return result.Model;
        }

        // Failure here ignores the result code and always reports Internal.
        throw new RpcException(new Grpc.Core.Status(StatusCode.Internal, "Receiving people failed"));
    }

    [Authorize(Policy = "Write")]
    public override async Task<UpdatePeopleResponse> UpdatePeople(UpdatePeopleRequest request, ServerCallContext context)
    {
        foreach (var packet in request.PersonPackets)
        {
            // The person part of a packet is optional. When present, it is checked with the
            // PersonDescriptorNoLinks validator rather than the one used on create.
            if (packet.Person != null)
            {
                _validationFactory.GetValidator<PersonDescriptorNoLinks>()
                    .ValidateAndThrowRpc(packet.Person);
            }

            // Added and Removed are gathered into a two-element array so the same five validators
            // run over both; a null collection is skipped.
            UpdatePeopleRequest.Types.PersonCollections[] collections = [packet.Added, packet.Removed];
            foreach (var collection in collections)
            {
                if (collection is not null)
                {
                    collection.Identifiers.ValidateCollection(_validationFactory.GetValidator<IdentifierDescriptor>());
                    collection.Biometrics.ValidateCollection(_validationFactory.GetValidator<BiometricDescriptor>());
                    collection.AccessLevels.ValidateCollection(_validationFactory.GetValidator<AccessLevelDescriptor>());
                    collection.Vehicles.ValidateCollection(_validationFactory.GetValidator<VehicleDescriptor>());
                    collection.ExtendedParams.ValidateCollection(_validationFactory.GetValidator<PropertyValueDescriptor>());
                }
            }
        }

        // All validation above finishes before this single interactor call, which receives the
        // original request.
        var result = await _peopleInteractor.UpdatePeople(request, context.CancellationToken);
        if (result.Success)
        {
            return new UpdatePeopleResponse
            {
                People = { result.Model! },
            };
        }

        throw result.ResultCode switch
        {
            StatusCodes.Status404NotFound => new RpcException(new Status(StatusCode.NotFound, "Not found person")),
            _ => new RpcException(new Status(StatusCode.Internal, "Update person failed")),
        };
    }

    [Authorize(Policy = "Read")]
    public override async Task StreamPeople(StreamPeopleRequest request, IServerStreamWriter<StreamPeopleResponse> responseStream, ServerCallContext context)
    {
        // Results are forwarded one at a time as the interactor's async sequence yields them, and
        // the call's cancellation token is passed along.
        await foreach (var result in _peopleInteractor.StreamPeople(request, context.CancellationToken))
        {
            // A result without a model is skipped whatever its success flag, so such entries
            // produce neither a message nor an error.
            if (result.Model is not { } model)
            {
                continue;
            }

            await responseStream.WriteAsync(model);
        }
    }
}
