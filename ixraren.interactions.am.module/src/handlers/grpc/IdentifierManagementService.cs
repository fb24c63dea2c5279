/*
 * Exposes identifier create, delete, get, list, stream and update as gRPC calls under Read or
 * Write authorization policies, each delegated to IdentifiersInteractor with the call's
 * cancellation token. Create and update check descriptors through validators from the injected
 * factory before the interactor runs. Unary calls map a success to the reply, ResultCode 404 to
 * NotFound and other failures to Internal; listing reports every failure as Internal. Streaming
 * forwards each page the interactor yields as it arrives.
 */
using Ixraren.Am;
using ixraren.interactions.am.module.handlers.validation;
using ixraren.interactions.am.module.interactors;
using FluentValidation;
using Grpc.Core;
using Microsoft.AspNetCore.Authorization;

namespace ixraren.interactions.am.module.handlers.grpc;

public class IdentifierManagementService: IdentifiersManagement.IdentifiersManagementBase
{
    private readonly ILogger _logger;
    private readonly IdentifiersInteractor _interactor;
    private readonly IValidatorFactory _validationFactory;

    public IdentifierManagementService(ILogger<IdentifierManagementService> logger, IValidatorFactory validationFactory, IdentifiersInteractor interactor)
    {
        _logger = logger;
        _validationFactory = validationFactory;
        _interactor = interactor;
    }

    [Authorize(Policy = "Write")]
    public override async Task<CreateIdentifiersResponse> CreateIdentifiers(CreateIdentifiersRequest request, ServerCallContext context)
    {
        // The IdentifierDescriptor validator is resolved per call and run on request.Identifier
        // before CreateIdentifier is awaited.
        var validator = _validationFactory.GetValidator<IdentifierDescriptor>();
        validator.ValidateAndThrowRpc(request.Identifier);

        var result = await _interactor.CreateIdentifier(request.Identifier, context.CancellationToken);

        if (result.Success && result.Model != null)
            return new CreateIdentifiersResponse(){Identifier = result.Model};
        else
        {
            if (result.ResultCode == 404)
                throw new RpcException(new Status(StatusCode.NotFound, "Not found department"));

            throw new RpcException(new Status(StatusCode.Internal, "Update department failed"));
        }
    }

    [Authorize(Policy = "Write")]
    public override async Task<DeleteIdentifiersResponse> DeleteIdentifiers(DeleteIdentifiersRequest request, ServerCallContext context)
    {
        // Guid.Parse throws FormatException on a malformed id, failing the whole batch before
        // DeleteIdentifier is called. An empty Ids list passes an empty array.
        var ids = request.Ids.Select(x => Guid.Parse(x)).ToArray();
        var result = await _interactor.DeleteIdentifier(ids, context.CancellationToken);

        if (result.Success && result.Model != null)
        {
            var deleteResult = new DeleteIdentifiersResponse();
            deleteResult.Identifiers.AddRange(result.Model);
            return deleteResult;
        }
        else
        {
            if (result.ResultCode == 404)
                throw new RpcException(new Status(StatusCode.NotFound, "Not found department"));

            throw new RpcException(new Status(StatusCode.Internal, "Update department failed"));
        }
    }

    [Authorize(Policy = "Read")]
    public override async Task<GetIdentifierResponse> GetIdentifier(GetIdentifierRequest request, ServerCallContext context)
    {
        // A malformed request.Id throws FormatException from Guid.Parse before the interactor
        // runs. Only a success with a non-null Model becomes a reply.
        var result = await _interactor.GetIdentifier(Guid.Parse(request.Id), context.CancellationToken);

        if (result.Success && result.Model != null)
            return new GetIdentifierResponse() {Identifier = result.Model};
        else
        {
            if (result.ResultCode == 404)
                throw new RpcException(new Status(StatusCode.NotFound, "Not found department"));

            throw new RpcException(new Status(StatusCode.Internal, "Update department failed"));
        }
    }

    [Authorize(Policy = "Read")]
    public override async Task<ListIdentifiersResponse> ListIdentifiers(ListIdentifiersRequest request, ServerCallContext context)
    {
        // The request passes through whole, and the interactor's Model is returned directly as the
        // response.
        var result = await _interactor.ListIdentifier(request, context.CancellationToken);

        if (result.Success && result.Model != null)
            return result.Model;
        else
            throw new RpcException(new Status(StatusCode.Internal, "Receiving departments failed"));
    }

    [Authorize(Policy = "Read")]
    public override async Task StreamIdentifiers(StreamIdentifiersRequest request, IServerStreamWriter<StreamIdentifiersResponse> responseStream, ServerCallContext context)
    {
        // Pages are written one at a time as the enumeration yields them, with the call's
        // cancellation token handed to the interactor. The stream completes when the enumeration
        // ends.
        await foreach (var page in _interactor.StreamIdentifiers(request, context.CancellationToken))
        {
            // A page with a null Model is skipped, so the client can receive fewer messages than
            // the interactor yields.
            if (page.Model != null)
                await responseStream.WriteAsync(page.Model);
        }
    }

    [Authorize(Policy = "Write")]
    public override async Task<UpdateIdentifiersResponse> UpdateIdentifiers(UpdateIdentifiersRequest request, ServerCallContext context)
    {
        // Every packet is checked before the single UpdateIdentifier call. When Added or Removed
        // is absent, the null-conditional passes null to ValidateCollection rather than skipping
        // the call.
        foreach (var identifier in request.IdentifierPackets)
        {
            if (identifier.Identifier != null)
            {
                // The identifier itself is checked with the NoLinks descriptor validator. Access
                // levels in Added and Removed are checked as AccessLevelDescriptor.
                var validator = _validationFactory.GetValidator<IdentifierDescriptorNoLinks>();
                validator.ValidateAndThrowRpc(identifier.Identifier);
            }

            (identifier.Added?.AccessLevels).ValidateCollection(_validationFactory.GetValidator<AccessLevelDescriptor>());
            (identifier.Removed?.AccessLevels).ValidateCollection(_validationFactory.GetValidator<AccessLevelDescriptor>());
        }

        var result = await _interactor.UpdateIdentifier(request, context.CancellationToken);

        // Only Success is tested, so on success the Model is taken as non-null and copied into the
        // response's repeated field.
        if (result.Success)
        {
            var @out = new UpdateIdentifiersResponse();
            @out.Identifiers.AddRange(result.Model!);
            return @out;
        }
        else
        {
            if (result.ResultCode == 404)
                throw new RpcException(new Status(StatusCode.NotFound, "Not found interval"));

            throw new RpcException(new Status(StatusCode.Internal, "Update interval failed"));
        }
    }
}
