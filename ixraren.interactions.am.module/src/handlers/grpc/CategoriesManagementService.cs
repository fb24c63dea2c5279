/*
 * Exposes category create, delete, list and update as gRPC calls. Each one forwards the request to
 * PropertyCategoriesInteractor with the call's cancellation token, then turns the returned
 * operation result into a response or an RpcException. Create and update validate each
 * PropertyCategoryDescriptor before the interactor runs, and delete parses string ids into Guids
 * first. In create, delete and update, a failed result whose ResultCode is the HTTP 404 constant
 * becomes gRPC NotFound. Every other failure becomes Internal.
 */
using ixraren.interactions.am.module.interactors;
using Microsoft.Extensions.Options;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using ixraren.boilerplate.common;
using FluentValidation;
using Ixraren.Am;
using ixraren.interactions.am.module.handlers.validation;
using Grpc.Core;

namespace ixraren.interactions.am.module.handlers.grpc;

public class CategoriesManagementService 
    : CategoryManagement.CategoryManagementBase
{
    private readonly Microsoft.Extensions.Logging.ILogger _logger;
    private readonly PropertyCategoriesInteractor _propertyCategoriesInteractor;
    private readonly IValidatorFactory _validationFactory;

    public CategoriesManagementService(
        Microsoft.Extensions.Logging.ILogger<CategoriesManagementService> logger,
        PropertyCategoriesInteractor propertyCategoriesInteractor,
        IValidatorFactory validationFactory)
    {
        _logger = logger;
        _propertyCategoriesInteractor = propertyCategoriesInteractor;
        _validationFactory = validationFactory;
    }

    /// <summary>
    /// ASP.NET Core authorization checks the "Write" policy before this method runs; list uses
    /// "Read" instead.
    /// </summary>
    [Authorize(Policy = "Write")]
    public override async Task<CreateCategoryResponse> CreateCategory(
        CreateCategoryRequest request, 
        ServerCallContext context)
    {
        // Validation comes first, so if ValidateAndThrowRpc throws, the interactor is never called
        // for this request.
        _validationFactory
            .GetValidator<PropertyCategoryDescriptor>()
            .ValidateAndThrowRpc(request.Category);

        var op = await _propertyCategoriesInteractor
            .CreateCategory(request.Category, context.CancellationToken);

        // Both checks are needed: a result with Success true but a null Model falls through to the
        // status mapping below, and unless its ResultCode is 404 it ends as Internal.
        if (op.Success && op.Model != null)
            return new CreateCategoryResponse
            {
                Category = op.Model
            };

        if (op.ResultCode == StatusCodes.Status404NotFound)
            throw new RpcException(new Status(
                StatusCode.NotFound,
                "Not found category"));

        throw new RpcException(new Status(
            StatusCode.Internal,
            "Update category failed"));
    }

    [Authorize(Policy = "Write")]
    public override async Task<DeleteCategoryResponse> DeleteCategories(
        DeleteCategoryRequest request, 
        ServerCallContext context)
    {
        // ToArray forces every id through Guid.Parse before the interactor call, so one malformed
        // id throws FormatException and this method passes nothing on for deletion.
        var op = await _propertyCategoriesInteractor.DeleteCategories(
            request.Ids.Select(x => Guid.Parse(x)).ToArray(), 
            context.CancellationToken);

        if (op.Success && op.Model != null)
        {
            var response = new DeleteCategoryResponse();
            // Repeated protobuf fields are read-only properties, so the deleted categories are
            // copied in with AddRange rather than assigned.
            response.Categories.AddRange(op.Model);
            return response;
        }

        if (op.ResultCode == StatusCodes.Status404NotFound)
            throw new RpcException(new Status(
                StatusCode.NotFound,
                "Not found category"));

        throw new RpcException(new Status(
            StatusCode.Internal,
            "Update category failed"));
    }

    [Authorize(Policy = "Read")]
    public override async Task<ListCategoryResponse> ListCategories(
        ListCategoryRequest request, 
        ServerCallContext context)
    {
        // The whole request goes to the interactor, whose Model is already a ListCategoryResponse
        // and is returned as is.
        var op = await _propertyCategoriesInteractor
            .ListCategories(
                request, 
                context.CancellationToken);

        if (op.Success && op.Model != null)
            return op.Model;

        // There is no 404 mapping here: any failed or empty list result becomes Internal.
        throw new RpcException(new Status(
            StatusCode.Internal,
            "Receiving categories failed"));
    }

    [Authorize(Policy = "Write")]
    public override async Task<UpdateCategoryResponse> UpdateCategories(
        UpdateCategoryRequest request, 
        ServerCallContext context)
    {
        // Every category is validated before the single update call, so a rejection on, say, the
        // third of five items stops the method before any item is passed on.
        foreach(var cat in request.Categories)
            _validationFactory
                .GetValidator<PropertyCategoryDescriptor>()
                .ValidateAndThrowRpc(cat);


        var op = await _propertyCategoriesInteractor.UpdateCategories(request, context.CancellationToken);

        if (op.Success)
        {
            var response = new UpdateCategoryResponse();
            response.Categories.AddRange(op.Model);
            return response;
        }

        if (op.ResultCode == StatusCodes.Status404NotFound)
            throw new RpcException(new Status(
                StatusCode.NotFound,
                "Not found category"));

        throw new RpcException(new Status(
            StatusCode.Internal,
            "Update category failed"));
    }
}
