/*
 * Exposes biometric records over gRPC by turning each call into a BiometricsInteractor call and
 * turning its Option-style result into a protobuf response or an RpcException. Every unary method
 * follows the same path: parse or validate the request, await the interactor with the call's
 * cancellation token, then return the model when Success is true and Model is non-null. Otherwise
 * it throws NotFound for ResultCode 404 and Internal for anything else. The two list methods share
 * one interactor query and differ only in whether blob bytes are kept, and the only shared state
 * is the injected interactor and validator factory set in the constructor.
 */
using Ixraren.Am;
using ixraren.interactions.am.module.interactors;
using Grpc.Core;
using FluentValidation;
using ixraren.interactions.am.module.handlers.validation;

using Microsoft.AspNetCore.Authorization;
using Grpc.AspNetCore.Server;

namespace ixraren.interactions.am.module.handlers.grpc;
public class BiometricsManagementService : BiometricsManagement.BiometricsManagementBase
{
    private readonly ILogger _logger;
    
    private readonly BiometricsInteractor _biometricsInteractor;
    /// <summary>
    /// Supplies FluentValidation validators by message type; only the create and update paths ask
    /// it for one.
    /// </summary>
    private readonly IValidatorFactory _validationFactory;

    public BiometricsManagementService(
        ILogger<BiometricsManagementService> logger,
        IValidatorFactory validatorFactory, 
        BiometricsInteractor biometricsInteractor)
    {
        _logger = logger;
        _biometricsInteractor = biometricsInteractor;
        _validationFactory = validatorFactory;
    }

    [Authorize(Policy = "Read")]
    public async override Task<GetBiometricResponse> GetBiometric(GetBiometricRequest request, ServerCallContext context)
    {

        // Guid.Parse throws FormatException for an id that is not a GUID, so a malformed id fails
        // here before the interactor is reached.
        var res = await _biometricsInteractor.GetBiometric(Guid.Parse(request.Id), context.CancellationToken);

        switch(res) 
        {
            // Matches only when the interactor reports success and returns a non-null model; a
            // success with a null model falls through to the default branch and is mapped by
            // ResultCode like a failure.
            case { Success: true, Model: {} biometric}: 
                return new GetBiometricResponse{
                    Biometric = biometric
                };
            default: 
                // The exception is chosen by ResultCode: 404 becomes gRPC NotFound, and any other
                // code, for example 500 or 0, becomes Internal.
                throw res.ResultCode switch 
                    {
                        404 => new RpcException(new Grpc.Core.Status(Grpc.Core.StatusCode.NotFound, "Not found biometric")),
                        _ => new RpcException(new Grpc.Core.Status(Grpc.Core.StatusCode.Internal, "Get biometric failed")),
                    };
        };
    }

    [Authorize(Policy = "Read")]
    public async override Task<GetPersonBiometricResponse> GetPersonBiometric(GetPersonBiometricRequest request, ServerCallContext context)
    {
        // Looks up by the person id rather than the biometric id; parsing and result mapping work
        // as in GetBiometric.
        var res = await _biometricsInteractor.GetBiometricByPerson(Guid.Parse(request.PersonId), context.CancellationToken);

        switch(res) 
        {
            case { Success: true, Model: {} biometric}: 
                return new GetPersonBiometricResponse{
                    Biometric = biometric
                };
            default: 
                throw res.ResultCode switch 
                    {
                        404 => new RpcException(new Grpc.Core.Status(Grpc.Core.StatusCode.NotFound, "Not found biometric")),
                        _ => new RpcException(new Grpc.Core.Status(Grpc.Core.StatusCode.Internal, "Get biometric failed")),
                    };
        };
    }

    [Authorize(Policy = "Read")]
    public async override Task<ListBiometricsResponse> ListBiometricsMeta(ListBiometricsRequest request, ServerCallContext context)
    {

        // Shares the interactor query with ListBiometrics; here every failure, including a 404
        // code, is reported as Internal because no ResultCode mapping is done.
        var result = await _biometricsInteractor.ListBiometric(request, context.CancellationToken);

        switch(result) 
        {
            case { Success: true, Model: {} list }: 
              // Replaces each blob with an empty ByteString in the list object the interactor
              // returned, so the reply carries only metadata, while ListBiometrics returns the
              // same data with blobs intact.
              foreach(var pp in list.Biometrics) 
              {
                  pp.Blob = Google.Protobuf.ByteString.Empty;
              }
              return list;
            default:
                throw new RpcException(new Grpc.Core.Status(Grpc.Core.StatusCode.Internal, "Receiving biometrics failed"));
        }
    }

    [Authorize(Policy = "Read")]
    public async override Task<ListBiometricsResponse> ListBiometrics(ListBiometricsRequest request, ServerCallContext context)
    {

        var result = await _biometricsInteractor.ListBiometric(request, context.CancellationToken);

        switch(result) 
        {
            case { Success: true, Model: {} list }: 
              return list;
            default:
                throw new RpcException(new Grpc.Core.Status(Grpc.Core.StatusCode.Internal, "Receiving biometrics failed"));
        }
    }
    [Authorize(Policy = "Write")]
    public async override Task<CreateBiometricResponse> CreateBiometric(CreateBiometricRequest request, ServerCallContext context)
    {
        // Runs the BiometricDescriptor validator on the payload before the interactor sees it.
        _validationFactory.GetValidator<BiometricDescriptor>().ValidateAndThrowRpc(request.Biometric);

        var res = await _biometricsInteractor.CreateBiometric(request.Biometric, context.CancellationToken);
        switch(res) 
        {
            case { Success: true, Model: {} biometric}: 
                return new CreateBiometricResponse 
                {
                    Biometric = biometric
                };
            default:
                throw res.ResultCode switch 
                    {
                        404 => new RpcException(new Grpc.Core.Status(Grpc.Core.StatusCode.NotFound, "Not found biometric")),
                        _ => new RpcException(new Grpc.Core.Status(Grpc.Core.StatusCode.Internal, "Update biometric failed")),
                    };
        }
    }


    [Authorize(Policy = "Write")]
    public async override Task<UpdateBiometricResponse> UpdateBiometric(UpdateBiometricRequest request, ServerCallContext context)
    {

        // Each packet is checked on its own: the descriptor only when present, using the no-links
        // validator, then the added and removed access-level lists, which are passed as null when
        // Added or Removed is absent.
        foreach(var bp in request.BiometricPackets)
        {
            if(bp.Biometric != null)
                _validationFactory.GetValidator<BiometricDescriptorNoLinks>().ValidateAndThrowRpc(bp.Biometric);

            ValidationExtensions.ValidateCollection(bp.Added?.AccessLevels, _validationFactory.GetValidator<AccessLevelDescriptor>());
            ValidationExtensions.ValidateCollection(bp.Removed?.AccessLevels, _validationFactory.GetValidator<AccessLevelDescriptor>());
        }

        // The whole request, not just the validated parts, goes to the interactor, which handles
        // all packets in one call.
        var result = await _biometricsInteractor.UpdateBiometric(request, context.CancellationToken);

        switch(result) 
        {
            case { Success: true, Model: var biometrics }: 
                // The returned biometrics are copied into the repeated Biometrics field of a fresh
                // response.
                var response = new UpdateBiometricResponse();
                response.Biometrics.AddRange(biometrics);
                return response;
            default:
                throw result.ResultCode switch 
                    {
                        404 => new RpcException(new Grpc.Core.Status(Grpc.Core.StatusCode.NotFound, "Not found biometric")),
                        _ => new RpcException(new Grpc.Core.Status(Grpc.Core.StatusCode.Internal, "Update biometric failed")),
                    };
        }
    }

    [Authorize(Policy = "Write")]
    public async override Task<DeleteBiometricsResponse> DeleteBiometric(DeleteBiometricsRequest request, ServerCallContext context)
    {
        // All ids are parsed up front, so one malformed id throws FormatException and the
        // interactor is never called; an empty Ids list passes an empty array through.
        var ids = request.Ids.Select(x => Guid.Parse(x)).ToArray();
        var result = await _biometricsInteractor.DeleteBiometric(ids, context.CancellationToken);

        switch(result) 
        {
            // Replies with the biometrics the interactor reports for the delete.
            case { Success: true, Model: {} biometrics}: 
                var response = new DeleteBiometricsResponse();
                response.Biometrics.AddRange(biometrics);
                return response;
            default:
                throw result.ResultCode switch 
                    {
                        404 => new RpcException(new Grpc.Core.Status(Grpc.Core.StatusCode.NotFound, "Not found biometric")),
                        _ => new RpcException(new Grpc.Core.Status(Grpc.Core.StatusCode.Internal, "Update biometric failed")),
                    };
        }
    }


    [Authorize(Policy = "Read")]
    public async override Task StreamBiometrics(StreamBiometricsRequest request,
        IServerStreamWriter<StreamBiometricsResponse> responseStream,
        ServerCallContext context)
    {
       // Writes items in the order the interactor yields them, one WriteAsync per item, and skips
       // items whose Model is null; the call's cancellation token is handed to the enumeration.
       await foreach(var p in _biometricsInteractor.StreamBiometrics(request, context.CancellationToken)) 
       {
        if(p.Model != null){
            await responseStream.WriteAsync(p.Model);
        }
       }
    }
}
