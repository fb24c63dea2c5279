/*
 * Serves property-category requests by mapping descriptors and filters to PropertyCategoryOutput
 * models and calling a repository taken from the shared repositories collection. It then maps the
 * results back to PropertyCategoryDescriptor. Get, Update, Delete and Create map the repository
 * value first and then let MakeResponse turn the result and that mapped value into an Option. List
 * builds a 200 reply with a page token.
 */
using Ixraren.Am;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;
using ixraren.interactions.am.module.extensions;
using ixraren.interactions.am.module.models;
using AutoMapper;
using Microsoft.Extensions.Logging;

namespace ixraren.interactions.am.module.interactors;

public class PropertyCategoriesInteractor(
    IMapper mapper,
    ILogger<PropertyCategoriesInteractor> logger,
    IRepositoriesCollection repositoriesCollection)
{
    private readonly IMapper _mapper = mapper;
    private readonly ILogger _logger = logger;
    /// <summary>
    /// The repository is resolved from the collection once, when the interactor is constructed, and
    /// every call reuses it.
    /// </summary>
    private readonly IRepository<PropertyCategoryOutput, PropertyCategoryFilterOptions> _repository = repositoriesCollection.GetRepository<PropertyCategoryOutput, PropertyCategoryFilterOptions>();


    internal async ValueTask<Option<PropertyCategoryDescriptor>> GetCategory(Guid id, CancellationToken token)
    {
        // The lookup key is a PropertyCategoryOutput with only Id set.
        var response = await _repository.Get(new PropertyCategoryOutput() {Id = id}, token);
        // Mapping runs before the outcome is examined, so MakeResponse receives both the result
        // and the mapped value.
        var mapped = _mapper.Map<PropertyCategoryDescriptor>(response.Value);
        return response.MakeResponse(mapped);
    }

    internal async ValueTask<Option<ListCategoryResponse>> ListCategories(ListCategoryRequest filter, CancellationToken token)
    {
        var options = _mapper.Map<PropertyCategoryFilterOptions>(filter);
        ListResult<PropertyCategoryOutput[]> response = await _repository.List(options, token);
        var model = new ListCategoryResponse();
        model.Categories.AddRange(_mapper.Map<PropertyCategoryDescriptor[]>(response.Value));
        // The paging values come from the repository token, and its Count is carried over as Size.
        model.Token = new Ixraren.Am.PageToken()
        {
            PageOffset = response.ResponseToken.PageOffset,
            PageSize = response.ResponseToken.PageSize,
            Size = response.ResponseToken.Count
        };

        return new Option<ListCategoryResponse>
        {
            Success = true, 
            ResultCode = 200, 
            Model = model
        };
    }
    
    internal async ValueTask<Option<PropertyCategoryDescriptor[]>> UpdateCategories(UpdateCategoryRequest request, CancellationToken token)
    {
        // Every category in the request is mapped and sent in one Update batch.
        var categories = _mapper.Map<PropertyCategoryOutput[]>(request.Categories);
        var response = await _repository.Update(token, categories);
        var updated = _mapper.Map<PropertyCategoryDescriptor[]>(response.Value);
        return response.MakeResponse(updated);
    }

    internal async ValueTask<Option<PropertyCategoryDescriptor[]>> DeleteCategories(Guid[] ids, CancellationToken token)
    {
        // Each id becomes a model with only Id set, so deletion is keyed by id alone.
        var categories = ids.Select(x => new PropertyCategoryOutput(){Id = x}).ToArray();
        var response = await _repository.Delete(token, categories);
        var deleted = _mapper.Map<PropertyCategoryDescriptor[]>(response.Value);
        return response.MakeResponse(deleted);
    }
    
    internal async ValueTask<Option<PropertyCategoryDescriptor>> CreateCategory(PropertyCategoryDescriptor category, CancellationToken token)
    {
        var input = _mapper.Map<PropertyCategoryOutput>(category);
        // Create takes a batch, so the single input goes in a one-element array, and the created
        // model is read from index 0.
        var response = await _repository.Create(token, new[]{input});
        var created = _mapper.Map<PropertyCategoryDescriptor>(response.Value[0]);
        return response.MakeResponse(created);;
    }
}
