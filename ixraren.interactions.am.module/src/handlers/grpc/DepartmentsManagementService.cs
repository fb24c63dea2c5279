/*
 * Exposes department create, delete, get, list and update as gRPC calls under Read or Write
 * authorization policies, each delegated to DepartmentsInteractor with the call's cancellation
 * token. Descriptors are checked by validators resolved from the injected factory before the
 * interactor runs. For updates, that covers the department itself and every linked list in each
 * packet's Added and Removed sets. Interactor results map to replies: a success becomes the
 * response, ResultCode 404 becomes NotFound and other failures become Internal. Listing reports
 * every failure as Internal.
 */
using Ixraren.Am;
using ixraren.interactions.am.module.handlers.validation;
using ixraren.interactions.am.module.interactors;
using FluentValidation;
using Grpc.Core;
using Microsoft.AspNetCore.Authorization;

namespace ixraren.interactions.am.module.handlers.grpc;

public class DepartmentsManagementService: DepartmentManagement.DepartmentManagementBase
{
    private readonly ILogger _logger;
    private readonly DepartmentsInteractor _departmentInteractor;
    private readonly IValidatorFactory _validationFactory;

    public DepartmentsManagementService(ILogger<DepartmentsManagementService> logger, IValidatorFactory validationFactory, DepartmentsInteractor departmentInteractor)
    {
        _logger = logger;
        _validationFactory = validationFactory;
        _departmentInteractor = departmentInteractor;
    }

    [Authorize(Policy = "Write")]
    public override async Task<CreateDepartmentsResponse> CreateDepartments(CreateDepartmentsRequest request, ServerCallContext context)
    {
        // The validator is resolved per call from the factory, keyed by descriptor type, and runs
        // before CreateDepartment is awaited.
        var validator = _validationFactory.GetValidator<DepartmentDescriptor>();
        validator.ValidateAndThrowRpc(request.Department);

        var result = await _departmentInteractor.CreateDepartment(request.Department, context.CancellationToken);

        if (result.Success && result.Model != null)
            return new CreateDepartmentsResponse() {Department = result.Model};
        else
        {
            if (result.ResultCode == 404)
                throw new RpcException(new Status(StatusCode.NotFound, "Not found department"));

            throw new RpcException(new Status(StatusCode.Internal, "Update department failed"));
        }
    }

    [Authorize(Policy = "Write")]
    public override async Task<DeleteDepartmentsResponse> DeleteDepartments(DeleteDepartmentsRequest request, ServerCallContext context)
    {
        // Guid.Parse throws FormatException on any malformed id, so one bad id fails the whole
        // request before DeleteDepartment runs. An empty list yields an empty array.
        var ids = request.Ids.Select(x => Guid.Parse(x)).ToArray();
        var result = await _departmentInteractor.DeleteDepartment(ids, context.CancellationToken);

        if (result.Success && result.Model != null)
        {
            var deleteResult = new DeleteDepartmentsResponse();
            deleteResult.Departments.AddRange(result.Model);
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
    public override async Task<GetDepartmentsResponse> GetDepartments(GetDepartmentsRequest request, ServerCallContext context)
    {
        var result = await _departmentInteractor.GetDepartment(Guid.Parse(request.Id), context.CancellationToken);
        
        // Only Success is tested, so a successful result's Model is taken as non-null and placed
        // in the reply.
        if (result.Success)
        {
            var department = result.Model!;
            
            return new GetDepartmentsResponse() { Department = department };
        }
        else
        {
            if (result.ResultCode == 404)
                throw new RpcException(new Status(StatusCode.NotFound, "Not found department"));

            throw new RpcException(new Status(StatusCode.Internal, "Update department failed"));
        }
    }

    [Authorize(Policy = "Read")]
    public override async Task<ListDepartmentsResponse> ListDepartments(ListDepartmentsRequest request, ServerCallContext context)
    {
        // The request goes to the interactor unchanged, and its Model is already a
        // ListDepartmentsResponse. Failures have no NotFound branch.
        var result = await _departmentInteractor.ListDepartment(request, context.CancellationToken);

        if (result.Success && result.Model != null)
            return result.Model;
        else
            throw new RpcException(new Status(StatusCode.Internal, "Receiving departments failed"));
        
    }

    [Authorize(Policy = "Write")]
    public override async Task<UpdateDepartmentsResponse> UpdateDepartments(UpdateDepartmentsRequest request, ServerCallContext context)
    {
        // All packets, including their linked lists, are checked before the single
        // UpdateDepartment call.
        foreach (var packet in request.DepartmentPackets)
        {
            if (packet.Department != null)
            {
                // The packet's own department uses the NoLinks descriptor validator. Departments
                // listed in Added and Removed use the full DepartmentDescriptor validator.
                var validator = _validationFactory.GetValidator<DepartmentDescriptorNoLinks>();
                validator.ValidateAndThrowRpc(packet.Department);
            }

            // Added and Removed share one loop body. Either may be absent, and an absent one is
            // skipped by the null check below.
            var collections = new[] {packet.Added, packet.Removed };
            foreach (var collection in collections)
            {
                if (collection != null)
                {
                    // Each of the four linked lists gets a validator for its own element type from
                    // the factory. For example, People entries are checked as PersonDescriptor and
                    // ExtendedParams entries as PropertyValueDescriptor.
                    collection.Departments.ValidateCollection(_validationFactory.GetValidator<DepartmentDescriptor>());
                    collection.People.ValidateCollection(_validationFactory.GetValidator<PersonDescriptor>());
                    collection.AccessLevels.ValidateCollection(_validationFactory.GetValidator<AccessLevelDescriptor>());
                    collection.ExtendedParams.ValidateCollection(_validationFactory.GetValidator<PropertyValueDescriptor>());
                }
            }
        }

        var result = await _departmentInteractor.UpdateDepartment(request, context.CancellationToken);

        if (result.Success)
        {
            var @out = new UpdateDepartmentsResponse();
            @out.Departments.AddRange(result.Model!);
            return @out;
        }
        else
        {
            if (result.ResultCode == 404)
                throw new RpcException(new Status(StatusCode.NotFound, "Not found department"));

            throw new RpcException(new Status(StatusCode.Internal, "Update department failed"));
        }
    }
}
