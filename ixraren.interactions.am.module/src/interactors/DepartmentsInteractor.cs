/*
 * Translates department requests from the Ixraren.Am message types into repository calls and wraps
 * each outcome in an Option that carries a success flag and an HTTP-style status. Get, delete and
 * create map the repository ResultCode to 200, 404, 409 or 500, while listing reports 200 without
 * checking the repository code. Update and create run inside a transaction opened on the shared
 * repositories collection. For updates, collection removals across all packets run first, then
 * collection additions, then the changed departments are written, and the commit depends on every
 * one of those steps succeeding. AutoMapper converts between message and storage models in both
 * directions.
 */
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;
using ixraren.interactions.am.module.models;
using AutoMapper;

namespace ixraren.interactions.am.module.interactors;

public class DepartmentsInteractor
{
    private readonly IMapper _mapper;
    private readonly ILogger _logger;
    /// <summary>
    /// The department repository is resolved once in the constructor. The collection is kept so
    /// that methods can open and commit transactions and resolve the person, level and property
    /// repositories on each call.
    /// </summary>
    private readonly IRepository<DepartmentOutput, DepartmentFilterOptions> _repository;
    private readonly IRepositoriesCollection _repositoriesCollection;

    public DepartmentsInteractor(
        IMapper mapper,
        ILogger<DepartmentsInteractor> logger,
        IRepositoriesCollection repositoriesCollection
    )
    {
        _logger = logger;

        _repository = repositoriesCollection
            .GetRepository<DepartmentOutput, DepartmentFilterOptions>();

        _repositoriesCollection = repositoriesCollection;
        _mapper = mapper;
    }

    /// <summary>
    /// Keeps the earliest failure so that a later step can't overwrite it. For example, (Success,
    /// NotFound) gives NotFound, and (NotFound, AlreadyExists) still gives NotFound.
    /// </summary>
    private static ResultCode FirstFailure(ResultCode current, ResultCode next)
    {
        return current == ResultCode.Success ? next : current;
    }

    internal async ValueTask<Option<Ixraren.Am.DepartmentDescriptor>> GetDepartment(
        Guid id,
        CancellationToken token
    )
    {
        // The lookup key is a DepartmentOutput with only Id set.
        Result<DepartmentOutput> package = await _repository.Get(
            new DepartmentOutput { Id = id },
            token
        );

        // NotFound becomes 404 and AlreadyExists becomes 409. Any other non-success code becomes
        // 500, and only Success carries a mapped descriptor.
        return package.Success switch
        {
            ResultCode.Success => new
            Option<Ixraren.Am.DepartmentDescriptor>(
                true,
                200,
                _mapper.Map<Ixraren.Am.DepartmentDescriptor>(package.Value)
            ),
            ResultCode.NotFound => new
            Option<Ixraren.Am.DepartmentDescriptor>(
                false,
                404
            ),
            ResultCode.AlreadyExists => new
            Option<Ixraren.Am.DepartmentDescriptor>(
                false,
                409
            ),
            _ => new
            Option<Ixraren.Am.DepartmentDescriptor>(
                false,
                500
            ),
        };
    }

    internal async ValueTask<Option<Ixraren.Am.ListDepartmentsResponse>> ListDepartment(
        Ixraren.Am.ListDepartmentsRequest filter,
        CancellationToken token
    )
    {
        // The mapped filter is used twice: once for the repository query, and again as mapping
        // State so the descriptor mapping can read the filter.
        DepartmentFilterOptions filterOptions = _mapper.Map<DepartmentFilterOptions>(filter);

        ListResult<DepartmentOutput[]> result = await _repository
            .List(filterOptions, token);

        // The collection-initializer form adds the mapped descriptors to the existing Departments
        // collection rather than assigning a new one. Size is copied from the repository token's
        // Count.
        Ixraren.Am.ListDepartmentsResponse model = new()
        {
            Departments =
            {
                _mapper.Map<Ixraren.Am.DepartmentDescriptor[]>(
                    result.Value,
                    options => options.State = filterOptions
                )
            },

            Token = new Ixraren.Am.PageToken
            {
                PageOffset = result.ResponseToken.PageOffset,
                PageSize = result.ResponseToken.PageSize,
                Size = result.ResponseToken.Count
            }
        };

        // The List result's code is not inspected, so this path reports success whatever the
        // repository returned.
        return new Option<Ixraren.Am.ListDepartmentsResponse>
        {
            Success = true,
            ResultCode = 200,
            Model = model
        };
    }

    internal async ValueTask<Option<Ixraren.Am.DepartmentDescriptor[]>> UpdateDepartment(
        Ixraren.Am.UpdateDepartmentsRequest request,
        CancellationToken token
    )
    {
        using IDisposable transaction = await _repositoriesCollection
            .RunTransaction(token);

        // These repositories come from the same collection that opened the transaction, so their
        // writes fall under the single commit below.
        IRepository<PersonOutput, PersonFilterOptions> departmentPersonRepository =
            _repositoriesCollection.GetRepository<PersonOutput, PersonFilterOptions>();

        IRepository<DepartmentLevelOutput, BindingFilterOutput> departmentLevelRepository =
            _repositoriesCollection.GetRepository<DepartmentLevelOutput, BindingFilterOutput>();

        // The key selects the property repository registered for departments, because property
        // storage is resolved by name rather than by type alone.
        IRepository<EntryPropertyOutput, PropertyBindingFilterOutput> propertyRepository =
            _repositoriesCollection.GetKeyedRepository<
                EntryPropertyOutput, PropertyBindingFilterOutput>(
                "DepartmentPropertyRepository"
            );

        // Only packets that carry a full Department are written as department updates. The query
        // is lazy and is enumerated by Any and Map further down.
        IEnumerable<Ixraren.Am.DepartmentDescriptorNoLinks> updatePackages = request
            .DepartmentPackets
            .Where(x => x.ModelCase == Ixraren.Am.UpdateDepartmentsRequest.Types
                .DepartmentUpdatePacket.ModelOneofCase.Department)
            .Select(x => x.Department);

        // Each packet yields its department id: the Guid field for Guid packets, otherwise
        // Department.Id. That id is paired with the packet's Removed collections.
        IEnumerable<(string, Ixraren.Am.UpdateDepartmentsRequest.Types
            .DepartmentsCollections)> collectionsToRemove = request.DepartmentPackets
            .Select(x => (
                    x.ModelCase == Ixraren.Am.UpdateDepartmentsRequest.Types
                .DepartmentUpdatePacket
                .ModelOneofCase.Guid
                ? x.Guid : x.Department.Id,
                    x.Removed
                )
            );

        // One running code is shared by every removal and addition, and FirstFailure makes it hold
        // the first failing step's code.
        ResultCode collectionsCode = ResultCode.Success;

        foreach ((var id, Ixraren.Am.UpdateDepartmentsRequest.Types.DepartmentsCollections? remove)
            in collectionsToRemove
        )
        {
            // A packet with no Removed block contributes nothing to this pass.
            if (remove is not null)
            {
                if (remove.AccessLevels is { Count: > 0 })
                {
                    // Each access level becomes a (department id, level id) pair. Guid.Parse
                    // throws FormatException on a malformed id, which leaves the method, so the
                    // transaction is disposed without a commit.
                    DepartmentLevelOutput[] output = remove.AccessLevels
                        .Select(x => new DepartmentLevelOutput(Guid.Parse(id), Guid.Parse(x.Id)))
                        .ToArray();

                    collectionsCode = FirstFailure(collectionsCode,
                        (await departmentLevelRepository.Delete(token, output)).Success);
                }

                if (remove.People is { Count: > 0 })
                {
                    // Person deletions are keyed by person Id alone, with no department id
                    // attached.
                    PersonOutput[] output = remove.People
                        .Select(x => new PersonOutput { Id = Guid.Parse(x.Id) })
                        .ToArray();

                    collectionsCode = FirstFailure(collectionsCode,
                        (await departmentPersonRepository.Delete(token, output)).Success);
                }

                if (remove.ExtendedParams is { Count: > 0 })
                {
                    EntryPropertyOutput[] rules = _mapper
                        .Map<EntryPropertyOutput[]>(remove.ExtendedParams);

                    // Only EntryId and PropertySchemaId are kept, so the delete keys each property
                    // on its department and scheme, not on the mapped values.
                    rules = rules
                        .Select(x => new EntryPropertyOutput
                        {
                            EntryId = Guid.Parse(id),
                            PropertySchemaId = x.PropertySchemaId
                        })
                        .ToArray();

                    collectionsCode = FirstFailure(collectionsCode,
                        (await propertyRepository.Delete(token, rules)).Success);
                }
            }
        }

        // This is a second pass over the same packets. Every removal in the request therefore runs
        // before any addition, even one for a different department.
        IEnumerable<(string, Ixraren.Am.UpdateDepartmentsRequest.Types.DepartmentsCollections)>
            collectionsToAdd = request.DepartmentPackets
            .Select(x => (
                    x.ModelCase == Ixraren.Am.UpdateDepartmentsRequest.Types
                .DepartmentUpdatePacket
                .ModelOneofCase.Guid
                ? x.Guid : x.Department.Id,
                    x.Added
                )
            );

        foreach ((var id, Ixraren.Am.UpdateDepartmentsRequest.Types.DepartmentsCollections? add)
            in collectionsToAdd
        )
        {
            if (add is not null)
            {
                if (add.AccessLevels is { Count: > 0 })
                {
                    DepartmentLevelOutput[] output = add.AccessLevels
                        .Select(x => new DepartmentLevelOutput(Guid.Parse(id), Guid.Parse(x.Id)))
                        .ToArray();

                    collectionsCode = FirstFailure(collectionsCode,
                        (await departmentLevelRepository.Create(token, output)).Success);
                }

                if (add.People is { Count: > 0 })
                {
                    // This writes the packet's department id into the request's own
                    // PersonDescriptor objects before mapping, so each created person is attached
                    // to this department.
                    foreach (Ixraren.Am.PersonDescriptor x in add.People)
                    {
                        x.DepartmentId = id;
                    }

                    collectionsCode = FirstFailure(collectionsCode,
                        (await departmentPersonRepository.Create(
                            token, _mapper.Map<PersonOutput[]>(add.People)
                        )).Success);
                }

                if (add.ExtendedParams is { Count: > 0 })
                {
                    EntryPropertyOutput[] rules = _mapper
                        .Map<EntryPropertyOutput[]>(add.ExtendedParams);

                    // Unlike removal, the mapped values are kept, and only EntryId is overwritten
                    // in place with the department id.
                    rules = rules
                        .Select(x =>
                        {
                            x.EntryId = Guid.Parse(id);
                            return x;
                        })
                        .ToArray();

                    // Added properties are written through Update, not Create.
                    collectionsCode = FirstFailure(collectionsCode,
                        (await propertyRepository.Update(token, rules)).Success);
                }
            }
        }

        // Value starts empty so that the final Concat still works when no packet carries a full
        // department.
        Result<DepartmentOutput[]> updateResult = new() { Value = [] };
        if (updatePackages.Any())
        {
            DepartmentOutput[] changes = _mapper.Map<DepartmentOutput[]>(updatePackages);

            updateResult = await _repository.Update(token, changes);
        }

        // The department update's code counts only if every collection step succeeded. Otherwise
        // the first collection failure decides the outcome.
        ResultCode outcome = FirstFailure(collectionsCode, updateResult.Success);

        // Commit happens only when every collection change and the update succeeded; otherwise
        // the transaction is disposed without a commit.
        if (outcome == ResultCode.Success)
        {
            await _repositoriesCollection.CommitTransaction(token);
        }

        // Guid-only packets are read back after the commit, so departments that changed only in
        // their collections also appear in the response. For example, packets [Department A, Guid
        // B] return A from the update result followed by B from this Get.
        DepartmentOutput[] filterObject = request.DepartmentPackets
            .Where(x => x.ModelCase == Ixraren.Am.UpdateDepartmentsRequest.Types
                .DepartmentUpdatePacket.ModelOneofCase.Guid
            )
            .Select(x => new DepartmentOutput { Id = Guid.Parse(x.Guid) })
            .ToArray();

        Result<DepartmentOutput[]> result = await _repository
            .Get(filterObject, token);

        // The outcome depends on the collection changes and the department update; the follow-up
        // Get result's own code is not inspected.
        return outcome switch
        {
            ResultCode.Success => new
            Option<Ixraren.Am.DepartmentDescriptor[]>(
                true,
                200,
                _mapper.Map<Ixraren.Am.DepartmentDescriptor[]>(
                    updateResult.Value.Concat(result.Value)
                )
            ),

            ResultCode.NotFound => new
            Option<Ixraren.Am.DepartmentDescriptor[]>(
                false,
                404
            ),

            ResultCode.AlreadyExists => new
            Option<Ixraren.Am.DepartmentDescriptor[]>(
                false,
                409
            ),

            _ => new
            Option<Ixraren.Am.DepartmentDescriptor[]>(
                false,
                500
            ),
        };
    }

    internal async ValueTask<Option<Ixraren.Am.DepartmentDescriptor[]>> DeleteDepartment(
        Guid[] ids,
        CancellationToken token
    )
    {
        // Each id is wrapped as a DepartmentOutput key. The records returned by Delete are mapped
        // back into descriptors for the response.
        DepartmentOutput[] filterOptions = ids
            .Select(x => new DepartmentOutput { Id = x })
            .ToArray();

        Result<DepartmentOutput[]> package = await _repository.Delete(token, filterOptions);

        return package.Success switch
        {
            ResultCode.Success => new
            Option<Ixraren.Am.DepartmentDescriptor[]>(
                true,
                200,
                _mapper.Map<Ixraren.Am.DepartmentDescriptor[]>(package.Value)
            ),

            ResultCode.NotFound => new
            Option<Ixraren.Am.DepartmentDescriptor[]>(
                false,
                404
            ),

            ResultCode.AlreadyExists => new
            Option<Ixraren.Am.DepartmentDescriptor[]>(
                false,
                409
            ),

            _ => new
            Option<Ixraren.Am.DepartmentDescriptor[]>(
                false,
                500
            ),
        };
    }

    internal async ValueTask<Option<Ixraren.Am.DepartmentDescriptor>> CreateDepartment(
        Ixraren.Am.DepartmentDescriptor department,
        CancellationToken token
    )
    {
        // Mapping happens before the transaction opens, so a mapping exception never starts one.
        DepartmentOutput output = _mapper.Map<DepartmentOutput>(department);

        using IDisposable transaction = await _repositoriesCollection
            .RunTransaction(token);

        Result<DepartmentOutput[]> result = await _repository
            .Create(token, output);

        // The commit here is unconditional, unlike in UpdateDepartment, and it runs before the
        // result code is examined.
        await _repositoriesCollection.CommitTransaction(token);

        // A success response returns only the first created record, result.Value[0].
        return result.Success switch
        {
            ResultCode.Success => new
            Option<Ixraren.Am.DepartmentDescriptor>(
                true,
                200,
                _mapper.Map<Ixraren.Am.DepartmentDescriptor>(result.Value[0])
            ),

            ResultCode.NotFound => new
            Option<Ixraren.Am.DepartmentDescriptor>(
                false,
                404
            ),

            ResultCode.AlreadyExists => new
            Option<Ixraren.Am.DepartmentDescriptor>(
                false,
                409
            ),

            _ => new
            Option<Ixraren.Am.DepartmentDescriptor>(
                false,
                500
            ),
        };
    }
}
