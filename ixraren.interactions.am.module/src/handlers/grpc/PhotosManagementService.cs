/*
 * Serves photo records over gRPC by passing each call to the photos interactor and converting its
 * outcome into a reply or an RpcException. Create and update validate every photo descriptor
 * before the interactor is called. The other calls parse string ids to Guids and forward them. A
 * call replies only when the result reports success and, except for update, carries a model.
 * Otherwise a 404 result code maps to NotFound and any other code to Internal, while the list call
 * always reports Internal. Two further reads fetch a photo and a thumbnail for the id in a person
 * attachment request.
 */
using Ixraren.Am;
using ixraren.interactions.am.module.handlers.validation;
using ixraren.interactions.am.module.interactors;
using FluentValidation;
using Microsoft.AspNetCore.Authorization;
using Grpc.Core;

namespace ixraren.interactions.am.module.handlers.grpc;

public class PhotosManagementService(
    ILogger<PhotosManagementService> logger,
    IValidatorFactory validationFactory,
    PhotosInteractor photosInteractor
) : PhotosManagement.PhotosManagementBase
{
    private readonly ILogger _logger = logger;
    private readonly IValidatorFactory _validationFactory = validationFactory;
    private readonly PhotosInteractor _photosInteractor = photosInteractor;

    [Authorize(Policy = "Write")]
    public override async Task<CreatePhotoResponse> CreatePhoto(CreatePhotoRequest request, ServerCallContext context)
    {
        // The descriptor is validated before the interactor sees it.
        _validationFactory.GetValidator<PhotoDescriptor>()
            .ValidateAndThrowRpc(request.Photo);

        var result = await _photosInteractor.CreatePhoto(request.Photo, context.CancellationToken);
        if (result.Success && result.Model != null)
        {
            return new CreatePhotoResponse
            {
                Photo = result.Model
            };
        }

        // Only a 404 result code becomes NotFound; any other code, or success with a null model,
        // becomes Internal.
        throw result.ResultCode switch
        {
            StatusCodes.Status404NotFound => new RpcException(new Status(StatusCode.NotFound, "Not found photo")),
            _ => new RpcException(new Status(StatusCode.Internal, "Update photo failed")),

        };
    }

    [Authorize(Policy = "Write")]
    public override async Task<DeletePhotoResponse> DeletePhotos(DeletePhotosRequest request, ServerCallContext context)
    {
        // Guid.Parse throws FormatException on any malformed id, so one bad entry fails the whole
        // request before the interactor is called.
        var ids = request.Ids.Select(x => Guid.Parse(x)).ToArray();

        var result = await _photosInteractor.DeletePhotos(ids, context.CancellationToken);
        // The photos returned by the interactor are copied into the reply's repeated Photos field.
        if (result.Success && result.Model is { } photos)
        {
            var response = new DeletePhotoResponse();
            response.Photos.AddRange(photos);

            return response;
        }

        throw result.ResultCode switch
        {
            StatusCodes.Status404NotFound => new RpcException(new Status(StatusCode.NotFound, "Not found photo")),
            _ => new RpcException(new Status(StatusCode.Internal, "Update photo failed"))
        };
    }

    [Authorize(Policy = "Read")]
    public override async Task<GetPhotoResponse> GetPhoto(GetPhotoRequest request, ServerCallContext context)
    {
        // A malformed id throws FormatException here, before the interactor runs.
        var result = await _photosInteractor.GetPhoto(Guid.Parse(request.Id), context.CancellationToken);
        if (result.Success && result.Model is { } photo)
        {
            return new GetPhotoResponse
            {
                Photo = photo
            };
        }

        throw result.ResultCode switch
        {
            StatusCodes.Status404NotFound => new RpcException(new Status(StatusCode.NotFound, "Not found photo")),
            _ => new RpcException(new Status(StatusCode.Internal, "Update photo failed"))
        };
    }

    [Authorize(Policy = "Read")]
    public override async Task<ListPhotosResponse> ListPhotos(ListPhotosRequest request, ServerCallContext context)
    {
        // The whole request is forwarded, and the interactor's model is already a
        // ListPhotosResponse, so it is returned as is.
        var result = await _photosInteractor.ListPhotos(request, context.CancellationToken);
        if (result.Success && result.Model is { } photos)
        {
            return photos;
        }

        // This path ignores the result code and always reports Internal.
        throw new RpcException(new Grpc.Core.Status(StatusCode.Internal, "Receiving photos failed"));
    }

    [Authorize(Policy = "Write")]
    public override async Task<UpdatePhotosResponse> UpdatePhotos(UpdatePhotosRequest request, ServerCallContext context)
    {
        // One validator is fetched and reused for every photo in the batch. An empty Photos list
        // skips validation and goes straight to the interactor.
        var validator = _validationFactory.GetValidator<PhotoDescriptor>();
        foreach (var photo in request.Photos)
        {
            validator.ValidateAndThrowRpc(photo);
        }

        var result = await _photosInteractor.UpdatePhotos(request, context.CancellationToken);
        // Success alone decides the reply here, and the model is copied into the repeated Photos
        // field.
        if (result.Success)
        {
            var response = new UpdatePhotosResponse();
            response.Photos.AddRange(result.Model);
            return response;
        }

        throw result.ResultCode switch
        {
            StatusCodes.Status404NotFound => new RpcException(new Status(StatusCode.NotFound, "Not found photo")),
            _ => new RpcException(new Status(StatusCode.Internal, "Update photo failed"))
        };
    }

    [Authorize(Policy = "Read")]
    public override async Task<PhotoAttachmentResponse> GetPersonPhoto(PersonAttachmentRequest request, ServerCallContext context)
    {
        // The request id is parsed and passed to the interactor's person-photo lookup; a malformed
        // id throws FormatException first.
        var result = await _photosInteractor.GetPersonPhoto(Guid.Parse(request.Id), context.CancellationToken);
        if (result.Success && result.Model is { } photo)
        {
            return new PhotoAttachmentResponse
            {
                Photo = photo
            };
        }

        throw result.ResultCode switch
        {
            StatusCodes.Status404NotFound => new RpcException(new Status(StatusCode.NotFound, "Not found photo")),
            _ => new RpcException(new Status(StatusCode.Internal, "Update photo failed"))
        };
    }

    [Authorize(Policy = "Read")]
    public override async Task<ThumbnailAttachmentResponse> GetPersonThumbnail(PersonAttachmentRequest request, ServerCallContext context)
    {
        // Thumbnails take the same path as GetPersonPhoto, with the same parsing, null check and
        // 404-or-Internal mapping.
        var result = await _photosInteractor.GetPersonThumbnail(Guid.Parse(request.Id), context.CancellationToken);
        if (result.Success && result.Model is { } thumbnail)
        {
            return new ThumbnailAttachmentResponse
            {
                Thumbnail = thumbnail
            };
        }

        throw result.ResultCode switch
        {
            StatusCodes.Status404NotFound => new RpcException(new Status(StatusCode.NotFound, "Not found photo")),
            _ => new RpcException(new Status(StatusCode.Internal, "Update photo failed"))
        };
    }
}
