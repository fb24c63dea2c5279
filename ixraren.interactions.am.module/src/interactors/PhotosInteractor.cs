/*
 * Handles person photos by turning API descriptors into stored models with the mapper, calling the
 * photo or preview repository, and turning the repository result code into an option with an
 * HTTP-style code. Reads, updates and deletes go straight to the photo repository. Listing also
 * builds a page token from the repository's response token. Creating a photo opens a transaction
 * through the shared repository collection, stores the photo, stores a resized preview when there
 * is one to make, and then commits. The two person lookups list by person id and return the first
 * entry.
 */
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;
using ixraren.interactions.am.module.models;
using ixraren.interactions.am.module.extensions;
using ixraren.lib.draw.module.service;
using AutoMapper;
using Microsoft.Extensions.Logging;

namespace ixraren.interactions.am.module.interactors;

/// <summary>
/// Stores, lists, updates and deletes person photos, and keeps a 350 by 350 preview next to each
/// photo that has a person.
/// </summary>
public class PhotosInteractor
{
    private readonly IMapper _mapper;
    private readonly ILogger _logger;
    /// <summary>
    /// Fetched once in the constructor and used by every photo call, while the preview repository
    /// is fetched again inside each method that needs it.
    /// </summary>
    private readonly IRepository<PhotoOutput, PhotoFilterOptions> _repository;
    private readonly IRepositoriesCollection _repositoriesCollection;
    /// <summary>
    /// Used only when a photo is created, to make its preview from the stored bytes.
    /// </summary>
    private readonly IImageConverter _imageConverter;

    public PhotosInteractor(IMapper mapper, IImageConverter imageConverter, ILogger<PhotosInteractor> logger, 
        IRepositoriesCollection repositoriesCollection)
    {
        _logger = logger;
        _repository = repositoriesCollection.GetRepository<PhotoOutput, PhotoFilterOptions>();
        _repositoriesCollection = repositoriesCollection;
        _mapper = mapper;
        _imageConverter = imageConverter;
    }

    internal async ValueTask<Option<Ixraren.Am.PhotoDescriptor>> GetPhoto(Guid id, CancellationToken token)
    {
        // The lookup passes a model that carries only the id, which the repository uses as the
        // key.
        var get = await _repository.Get(new PhotoOutput()
        {
            Id = id,
        }, token);

        // Repository result codes map to HTTP-style codes: NotFound gives 404, Constraint gives
        // 409, and any other failure gives 500.
        var result = get.Success switch
        {
            ResultCode.Success => new Option<Ixraren.Am.PhotoDescriptor>(true, 200, _mapper.Map<Ixraren.Am.PhotoDescriptor>(get.Value), "", ""),
            ResultCode.NotFound => new Option<Ixraren.Am.PhotoDescriptor>(false, 404, null, "", ""),
            ResultCode.Constraint => new Option<Ixraren.Am.PhotoDescriptor>(false, 409, null, "", ""),
            _ => new Option<Ixraren.Am.PhotoDescriptor>(false, 500, null, "", "")
        };
        return result;
    }

    internal async ValueTask<Option<Ixraren.Am.ListPhotosResponse>> ListPhotos(Ixraren.Am.ListPhotosRequest filter, CancellationToken token)
    {
        // The API filter is mapped into repository filter options, and paging details come back in
        // the result's ResponseToken.
        var options = _mapper.Map<PhotoFilterOptions>(filter);
        
        var result = await _repository.List(options, token);
        if (result.Success != ResultCode.Success)
        {
            // On failure the result is handed to MakeResponse with a default model, so no photos
            // and no page token are built.
            return result.MakeResponse(default(Ixraren.Am.ListPhotosResponse));
        }
        var response = new Ixraren.Am.ListPhotosResponse();

        // The page token reports the repository's count as the size, alongside the offset and page
        // size.
        response.Photos.AddRange(_mapper.Map<Ixraren.Am.PhotoDescriptor[]>(result.Value));
        response.Token = new Ixraren.Am.PageToken()
        {
            PageOffset = result.ResponseToken.PageOffset,
            PageSize = result.ResponseToken.PageSize,
            Size = result.ResponseToken.Count,
        };

        return new Option<Ixraren.Am.ListPhotosResponse>()
        {
            Success = true,
            ResultCode = 200,
            Model = response
        };
    }

    internal async ValueTask<Option<Ixraren.Am.PhotoDescriptor[]>> UpdatePhotos(Ixraren.Am.UpdatePhotosRequest photos, CancellationToken token)
    {
        var image = _mapper.Map<PhotoOutput[]>(photos.Photos);
        // The whole batch goes to the repository in one Update call, so one result code, and one
        // HTTP-style code, covers every photo in it.
        var updated = await _repository.Update(token, image);

        var result = updated.Success switch
        {
            ResultCode.Success => new Option<Ixraren.Am.PhotoDescriptor[]>(true, 200, _mapper.Map<Ixraren.Am.PhotoDescriptor[]>(updated.Value), "", ""),
            ResultCode.NotFound => new Option<Ixraren.Am.PhotoDescriptor[]>(false, 404, null, "", ""),
            ResultCode.Constraint => new Option<Ixraren.Am.PhotoDescriptor[]>(false, 409, null, "", ""),
            _ => new Option<Ixraren.Am.PhotoDescriptor[]>(false, 500, null, "", "")
        };
        
        return result;
    }

    internal async ValueTask<Option<Ixraren.Am.PhotoDescriptor[]>> DeletePhotos(Guid[] ids, CancellationToken token)
    {
        // Delete needs only the keys, so each model carries just the id. The descriptors that are
        // returned are mapped from whatever the repository gives back.
        var images = ids.Select(x => new PhotoOutput
        {
            Id = x,

        }).ToArray();
        
        var deleted = await _repository.Delete(token, images);

        var result = deleted.Success switch
        {
            ResultCode.Success => new Option<Ixraren.Am.PhotoDescriptor[]>(true, 200, _mapper.Map<Ixraren.Am.PhotoDescriptor[]>(deleted.Value), "", ""),
            ResultCode.NotFound => new Option<Ixraren.Am.PhotoDescriptor[]>(false, 404, null, "", ""),
            ResultCode.Constraint => new Option<Ixraren.Am.PhotoDescriptor[]>(false, 409, null, "", ""),
            _ => new Option<Ixraren.Am.PhotoDescriptor[]>(false, 500, null, "", "")
        };
        
        return result;
    }

    /// <summary>
    /// Creates one photo and, in the same transaction, its preview.
    /// </summary>
    internal async ValueTask<Option<Ixraren.Am.PhotoDescriptor>> CreatePhoto(Ixraren.Am.PhotoDescriptor photo, CancellationToken token)
    {
        // The transaction is disposed when the method ends, and only the commit below makes the
        // photo and its preview lasting.
        using var transaction = await _repositoriesCollection.RunTransaction(token);
        var image = _mapper.Map<PhotoOutput>(photo);
        
        // Value[0] is read before the result code is checked, so a failed create must still return
        // at least one entry.
        var result = await _repository.Create(token, [image]);

        // A preview is only made when the stored photo has bytes and belongs to a person.
        // Otherwise only the photo is saved.
        if (result.Value[0].Blob != null 
            && result.Value[0].Blob.Length != 0 
            && result.Value[0].PersonId != Guid.Empty)
        {
            var thumbnailsRepository = _repositoriesCollection.GetRepository<ThumbnailOutput, ThumbnailFilterOptions>();
            // The preview takes the photo id that was assigned on create, which is why the photo
            // has to be stored before the preview is built. It is resized to 350 by 350 from the
            // bytes the repository returned.
            var thumb = new ThumbnailOutput()
            {
                PersonId = result.Value[0].PersonId,
                PhotoId = result.Value[0].Id,
                Thumbnail = _imageConverter.Resize(result.Value[0].Blob, 350, 350)
            };
            // The result of this create is not read, so the response code depends only on the
            // photo create.
            await thumbnailsRepository.Create(token, [thumb]);
        }

        // The commit runs before the photo's result code is examined, whatever code that create
        // returned.
        await _repositoriesCollection.CommitTransaction(token);

        // Whichever code is returned, the mapped descriptor comes from the first entry of the
        // create result.
        var response = result.Success switch
        {
            ResultCode.Success => new Option<Ixraren.Am.PhotoDescriptor>(true, 200, _mapper.Map<Ixraren.Am.PhotoDescriptor>(result.Value[0]), "", ""),
            ResultCode.NotFound => new Option<Ixraren.Am.PhotoDescriptor>(false, 404, null, "", ""),
            ResultCode.Constraint => new Option<Ixraren.Am.PhotoDescriptor>(false, 409, null, "", ""),
            _ => new Option<Ixraren.Am.PhotoDescriptor>(false, 500, null, "", "")
        };
        
        return response;
    }

    /// <summary>
    /// Returns the first photo the repository lists for the person. An empty list on success gives
    /// 404.
    /// </summary>
    internal async ValueTask<Option<Ixraren.Am.PhotoDescriptor>> GetPersonPhoto(Guid id, CancellationToken token)
    {
        var list = await _repository.List(new PhotoFilterOptions()
        {
            PersonId = id,
        }, token);

        if (list.Success != ResultCode.Success)
        {
            // A failed list is handed to MakeResponse, so its code is not turned into 404 by the
            // empty check below.
            return list.MakeResponse(default(Ixraren.Am.PhotoDescriptor));
        }

        // Only successful lists get here, so this branch is reached only for an empty list, which
        // gives 404 with no model instead of 200.
        if (list.Success == ResultCode.Success && list.Value.Length == 0)
        {
            return new Option<Ixraren.Am.PhotoDescriptor>(false, 404, null, "", "");
        }
        
        // A successful list that is not empty is returned as 200.
        return new Option<Ixraren.Am.PhotoDescriptor>(true, 200, _mapper.Map<Ixraren.Am.PhotoDescriptor>(list.Value[0]), "", "");
    }
    
    /// <summary>
    /// Returns the first preview stored for the person, with the same 404 rule for an empty list as
    /// the photo lookup.
    /// </summary>
    internal async ValueTask<Option<Ixraren.Am.ThumbnailDescriptor>> GetPersonThumbnail(Guid id, CancellationToken token)
    {
        // Fetched from the shared collection on each call rather than kept in a field.
        var repository = _repositoriesCollection.GetRepository<ThumbnailOutput, ThumbnailFilterOptions>();
        var list = await repository.List(new ThumbnailFilterOptions()
        {
            PersonId = id,
        }, token);

        // A repository failure goes through MakeResponse, the same way as in the photo lookup
        // above.
        if (list.Success != ResultCode.Success)
        {
            return list.MakeResponse(default(Ixraren.Am.ThumbnailDescriptor));
        }

        if (list.Success == ResultCode.Success && list.Value.Length == 0)
        {
            return new Option<Ixraren.Am.ThumbnailDescriptor>(false, 404, null, "", "");
        }
        
        // When a person has several previews, the first one in the repository's list order is
        // returned.
        return new Option<Ixraren.Am.ThumbnailDescriptor>(true, 200, _mapper.Map<Ixraren.Am.ThumbnailDescriptor>(list.Value[0]), "", "");
    }
}
