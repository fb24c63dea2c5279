/*
 * Translates pin-code requests into calls on a generic repository of PinCodeOutput records and
 * turns each repository Result into an Option carrying an HTTP-style status code. Incoming
 * descriptors and filters are mapped to repository models with AutoMapper, and returned models are
 * mapped back to PinCodeDescriptor. Get, Update, Delete and Create share one status mapping, while
 * List builds a paged response.
 */
using Ixraren.Am;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;
using ixraren.interactions.am.module.models;
using ixraren.interactions.am.module.extensions;
using AutoMapper;
using Microsoft.Extensions.Logging;

namespace ixraren.interactions.am.module.interactors;

public class PinCodesInteractor(
    IMapper mapper,
    ILogger<PinCodesInteractor> logger,
    IRepository<PinCodeOutput, PinCodeFilterOptions> repository)
{
    private readonly ILogger _logger = logger;
    private readonly IRepository<PinCodeOutput, PinCodeFilterOptions> _repository = repository;

    internal async ValueTask<Option<PinCodeDescriptor>> GetPinCode(Guid id, CancellationToken token)
    {
        // The lookup key is a PinCodeOutput with only Id set.
        var result = await _repository.Get(new PinCodeOutput(){Id = id}, token);
        // Success gives 200 with the mapped descriptor, NotFound gives 404, Conflict gives 409,
        // and any other code gives 500 with no model.
        return result.Success switch
        {
            ResultCode.Success => new(true, 200, mapper.Map<PinCodeDescriptor>(result.Value)),
            ResultCode.NotFound => new(false, 404),
            ResultCode.Conflict => new(false, 409),
            _ => new(false, 500)
        };
    }

    internal async ValueTask<Option<ListPinCodesResponse>> ListPinCodes(ListPinCodesRequest filter, CancellationToken token)
    {
        var options = mapper.Map<PinCodeFilterOptions>(filter);
        var result = await _repository.List(options, token);
        if (result.Success != ResultCode.Success)
            return result.MakeResponse(default(ListPinCodesResponse));
        var response = new ListPinCodesResponse();
        response.PinCodes.AddRange(mapper.Map<PinCodeDescriptor[]>(result.Value));
        // The repository's Count becomes Size; for example, offset 20, size 10 and count 57 give
        // PageOffset 20, PageSize 10 and Size 57.
        response.Token = new Ixraren.Am.PageToken()
        {
            PageOffset = result.ResponseToken.PageOffset,
            PageSize = result.ResponseToken.PageSize,
            Size = result.ResponseToken.Count
        };
        // Once the repository call succeeds, List reports success with 200.
        return new Option<ListPinCodesResponse>()
        {
            Success = true, 
            ResultCode = 200,
            Model = response
        };
    }
    
    internal async ValueTask<Option<PinCodeDescriptor[]>> UpdatePinCodes(UpdatePinCodesRequest request, CancellationToken token)
    {
        // Only packets whose oneof case is PinCode are mapped, and packets holding any other case
        // are dropped.
        PinCodeOutput[] models = mapper.Map<PinCodeOutput[]>(request.PinCodePackets.Where(x=>x.ModelCase == UpdatePinCodesRequest.Types.PinCodeUpdatePacket.ModelOneofCase.PinCode).Select(x=>x.PinCode));
        Result<PinCodeOutput[]> result = default;
        // The repository is called only when at least one pin code remains after filtering.
        if (models.Length != 0)
            result = await _repository.Update(token, models);

        return result.Success switch
        {
            ResultCode.Success => new(true, 200, mapper.Map<PinCodeDescriptor[]>(result.Value)),
            ResultCode.NotFound => new(false, 404),
            ResultCode.Conflict => new(false, 409),
            _ => new(false, 500)
        };
    }

    internal async ValueTask<Option<PinCodeDescriptor[]>> DeletePinCodes(Guid[] ids, CancellationToken token)
    {
        // Each id becomes a PinCodeOutput with only Id set, so deletion is keyed by id alone.
        PinCodeOutput[] categories = ids.Select(x => new PinCodeOutput(){Id = x}).ToArray();        
        Result<PinCodeOutput[]> result = await _repository.Delete(token, categories);
        return result.Success switch
        {
            ResultCode.Success => new(true, 200, mapper.Map<PinCodeDescriptor[]>(result.Value)),
            ResultCode.NotFound => new(false, 404),
            ResultCode.Conflict => new(false, 409),
            _ => new(false, 500)
        };
    }
    
    internal async ValueTask<Option<PinCodeDescriptor>> CreatePinCode(PinCodeDescriptor pinCode, CancellationToken token)
    {
        var input = mapper.Map<PinCodeOutput>(pinCode);
        // Create takes a batch, so the descriptor goes in a one-element array, and the created
        // model is read back from index 0.
        Result<PinCodeOutput[]> result = await _repository.Create(token, new[]{input});
        return result.Success switch
        {
            ResultCode.Success => new(true, 200, mapper.Map<PinCodeDescriptor>(result.Value[0])),
            ResultCode.NotFound => new(false, 404),
            ResultCode.Conflict => new(false, 409),
            _ => new(false, 500)
        };
    }
}
