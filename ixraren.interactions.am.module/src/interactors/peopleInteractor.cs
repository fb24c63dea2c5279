/*
 * Translates person requests between the protobuf descriptors and repository models using
 * AutoMapper, calling a person repository taken once from a repository collection. Reads, deletes,
 * updates and single creates map the repository's ResultCode to an Option whose status is 200,
 * 404, 409 or otherwise 500. Listing and streaming pass the mapped filter options into mapping as
 * state and copy the repository's paging data into a PageToken. Updates and creates run inside a
 * transaction taken from the same collection, which is disposed in a finally block whether or not
 * it was committed. Updates also change access levels and extended properties through further
 * repositories from that collection.
 */
using Ixraren.Am;
using ixraren.data.am.module.models;
using AutoMapper;
using ixraren.interactions.am.module.models;
using ixraren.interactions.am.module.extensions;
using Google.Protobuf;
using ixraren.data.am.module.repositories.interfaces;
using ixraren.lib.draw.module.service;
using Microsoft.Extensions.Logging;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace ixraren.interactions.am.module.interactors;
public class PeopleInteractor {
    private readonly IMapper _mapper;
    private readonly IImageConverter _imageConverter;
    private readonly ILogger _logger;
    /// <summary>
    /// The person repository is resolved once in the constructor; the access-level and property
    /// repositories are looked up on each UpdatePeople call instead.
    /// </summary>
    private readonly IRepository<PersonOutput,PersonFilterOptions> _repository;
    /// <summary>
    /// Also the source of transactions: RunTransaction and CommitTransaction are called on the
    /// collection, not on a repository.
    /// </summary>
    private readonly IRepositoriesCollection _repositoriesCollection;
    public PeopleInteractor(IMapper mapper, IImageConverter imageConverter,
        ILogger<PeopleInteractor> logger, IRepositoriesCollection repositoriesCollection) {
        _logger = logger;
        _repository = repositoriesCollection.GetRepository<PersonOutput,PersonFilterOptions>();
        _repositoriesCollection = repositoriesCollection;
        _mapper = mapper;
        _imageConverter = imageConverter;
    }

    internal async ValueTask<Option<PersonDescriptor>> GetPerson(System.Guid id, CancellationToken token) {
        // The probe carries only an Id, and the repository locates the record from it. Any
        // ResultCode other than the three named ones becomes 500 with a null model.
        Result<PersonOutput> data = await _repository.Get(new PersonOutput() { Id = id }, token);


        return data.Success switch {
            ResultCode.Success => new Option<PersonDescriptor>(true, 200, _mapper.Map<PersonDescriptor>(data.Value), "", ""),
            ResultCode.NotFound => new Option<PersonDescriptor>(false, 404, null, "", ""),
            ResultCode.Conflict => new Option<PersonDescriptor>(false, 409, null, "", ""),
            _ => new Option<PersonDescriptor>(false, 500, null, "", "")
        };
    }

    internal async ValueTask<Option<PersonDescriptor[]>> GetPeopleEx(System.Guid[] ids, CancellationToken token) {

        // Each id becomes an Id-only probe, so the repository receives one PersonOutput per
        // requested id, with duplicates included.
        var convIds = ids.Select(id => new PersonOutput() { Id = id }).ToArray();
        Result<PersonOutput[]> data = await _repository.Get(convIds, token);


        return data.Success switch {
            ResultCode.Success => new Option<PersonDescriptor[]>(true, 200, _mapper.Map<PersonDescriptor[]>(data.Value), "", ""),
            ResultCode.NotFound => new Option<PersonDescriptor[]>(false, 404, null, "", ""),
            ResultCode.Conflict => new Option<PersonDescriptor[]>(false, 409, null, "", ""),
            _ => new Option<PersonDescriptor[]>(false, 500, null, "", "")
        };
    }

    internal async ValueTask<Option<ListPeopleResponse>> ListPeople(ListPeopleRequest filter, CancellationToken token) {

        // The mapped options serve twice: as the repository's list filter and as the mapping State
        // below, so person mapping can read the filter that produced the page.
        var filterOptions = _mapper.Map<PersonFilterOptions>(filter);
        var data = await _repository.List(filterOptions, token);
        var response = new ListPeopleResponse();
        response.People.AddRange(_mapper.Map<PersonDescriptor[]>(data.Value, x => x.State = filterOptions));


        // Size takes the repository's Count, while the page offset and page size are copied as
        // they are.
        response.Token = new Ixraren.Am.PageToken { PageOffset = data.ResponseToken.PageOffset, PageSize = data.ResponseToken.PageSize, Size = data.ResponseToken.Count };
        return new Option<ListPeopleResponse> { Success = true, ResultCode = 200, Model = response };
    }
    internal async IAsyncEnumerable<Option<StreamPeopleResponse>> StreamPeople(StreamPeopleRequest filter, CancellationToken token) {
        var filterOptions = _mapper.Map<PersonFilterOptions>(filter);
        // One response is yielded for each item the repository streams, each with its own page
        // token, so the caller receives results page by page.
        await foreach (var data in _repository.StreamData(filterOptions, token)) {
            var response = new StreamPeopleResponse();
            response.People.AddRange(_mapper.Map<PersonDescriptor[]>(data.Value, x => x.State = filterOptions));
            response.Token = new Ixraren.Am.PageToken { PageOffset = data.ResponseToken.PageOffset, PageSize = data.ResponseToken.PageSize, Size = data.ResponseToken.Count };
            yield return new Option<StreamPeopleResponse> { Success = true, Model = response, ResultCode = 200 };
        }

    }


    internal async ValueTask<Option<PersonDescriptor[]>> UpdatePeople(UpdatePeopleRequest request, CancellationToken token) {
        // Every early return below exits without a commit, and the finally block disposes the
        // transaction on any exit.
        var transaction = await _repositoriesCollection.RunTransaction(token);
        try {
            var personLevelRepo = _repositoriesCollection.GetRepository<PersonLevelOutput, BindingFilterOutput>();
            var propertyRepository = _repositoriesCollection.GetKeyedRepository<EntryPropertyOutput, PropertyBindingFilterOutput>("PersonPropertyRepository");
            // This is a lazy query. Only packets in the Person case feed the final person update,
            // and id-only packets are read back afterwards instead.
            var personDescriptors = request.PersonPackets.Where(x => x.ModelCase == UpdatePeopleRequest.Types.PersonUpdatePacket.ModelOneofCase.Person).Select(x => x.Person);
            // Removals are applied for all packets before any additions. A level or property that
            // is both removed and added in one request therefore ends up added. The id comes from
            // the Guid string or from the descriptor's Id.
            foreach (var (id, col) in request.PersonPackets.Select(x =>
                (x.ModelCase == UpdatePeopleRequest.Types.PersonUpdatePacket.ModelOneofCase.Guid ? x.Guid : x.Person.Id, x.Removed))) {
                if (col is not null) {
                    if (col.AccessLevels is { Count: > 0 }) {
                        // Each removed access level becomes a (person id, level id) link row.
                        // Guid.Parse throws on a malformed string, which leaves the method with
                        // the transaction uncommitted.
                        var g = col.AccessLevels.Select(x => new PersonLevelOutput(System.Guid.Parse(id), System.Guid.Parse(x.Id))).ToArray();
                        var deleted = await personLevelRepo.Delete(token, g);
                        // The first failing delete stops the whole request, and its status is
                        // returned through MakeResponse.
                        if (deleted.Success != ResultCode.Success) return deleted.MakeResponse(default(PersonDescriptor[]));
                    }
                    if (col.ExtendedParams is { Count: > 0 }) {
                        var g = _mapper.Map<EntryPropertyOutput[]>(col.ExtendedParams);
                        // Only EntryId and PropertySchemaId are carried over, so the delete
                        // matches a property by its owner and scheme and ignores the mapped
                        // values.
                        g = g.Select(x => new EntryPropertyOutput() { EntryId = System.Guid.Parse(id), PropertySchemaId = x.PropertySchemaId }).ToArray();
                        var deleted = await propertyRepository.Delete(token, g);
                        if (deleted.Success != ResultCode.Success) return deleted.MakeResponse(default(PersonDescriptor[]));
                    }
                     
                }
            }
            foreach (var (id, col) in request.PersonPackets.Select(x =>
                (x.ModelCase == UpdatePeopleRequest.Types.PersonUpdatePacket.ModelOneofCase.Guid ? x.Guid : x.Person.Id, x.Added))) {
                if (col is not null) {
                    if (col.AccessLevels is { Count: > 0 }) {
                        var g = col.AccessLevels.Select(x => new PersonLevelOutput(System.Guid.Parse(id), System.Guid.Parse(x.Id))).ToArray();
                        // Added levels are created as link rows in the same (person, level) form
                        // that the deletes use.
                        var created = await personLevelRepo.Create(token, g);
                        if (created.Success != ResultCode.Success) return created.MakeResponse(default(PersonDescriptor[]));
                    } 
                    if (col.ExtendedParams is { Count: > 0 }) {
                        var g = _mapper.Map<EntryPropertyOutput[]>(col.ExtendedParams);
                        // The mapped objects are changed in place, so each property is tied to
                        // this packet's id whatever EntryId the mapping gave it.
                        g = g.Select(x => { x.EntryId = System.Guid.Parse(id); return x; }).ToArray();
                        // Added properties go through Update rather than Create, and they keep
                        // their full mapped values.
                        var updated = await propertyRepository.Update(token, g);
                        if (updated.Success != ResultCode.Success) return updated.MakeResponse(default(PersonDescriptor[]));
                    }

                }
            }

            // This stays a fresh result when no packet carries a full descriptor, and the null
            // fallback below covers its Value.
            Result<PersonOutput[]> result = new();
            if (personDescriptors.Any()) {
                var add = _mapper.Map<PersonOutput[]>(personDescriptors);
                result = await _repository.Update(token, add);
            }


            // Commit happens before reading back the id-only packets, so that Get sees the
            // committed access levels and properties; a failed update commits nothing.
            if (result.Success == ResultCode.Success) await _repositoriesCollection.CommitTransaction(token);
            // Id-only packets are fetched after the commit step, so their reply reflects the
            // access-level and property changes made above.
            var d = request.PersonPackets.Where(x => x.ModelCase == UpdatePeopleRequest.Types.PersonUpdatePacket.ModelOneofCase.Guid).Select(x => new PersonOutput() { Id = System.Guid.Parse(x.Guid) }).ToArray();
            var p = await _repository.Get(d, token);
            return result.Success switch {
                ResultCode.Success => new Option<PersonDescriptor[]>(true, 200, _mapper.Map<PersonDescriptor[]>((result.Value ?? []).Concat(p.Value)), "", ""),
                ResultCode.NotFound => new Option<PersonDescriptor[]>(false, 404, null, "", ""),
                ResultCode.Conflict => new Option<PersonDescriptor[]>(false, 409, null, "", ""),
                _ => new Option<PersonDescriptor[]>(false, 500, null, "", "")
            };
        }
        finally {
            // This runs on every exit, including exceptions from Guid.Parse or from the
            // repositories.
            transaction?.Dispose();
        }


    }
    internal async ValueTask<Option<PersonDescriptor[]>> DeletePeople(System.Guid[] ids, CancellationToken token) {
        // Deletion runs outside any transaction. The mapped reply is whatever the repository
        // returns for the Id-only probes.
        var persons = ids.Select(x => new PersonOutput() { Id = x }).ToArray();
        Result<PersonOutput[]> data = await _repository.Delete(token, persons);
        return data.Success switch {
            ResultCode.Success => new Option<PersonDescriptor[]>(true, 200, _mapper.Map<PersonDescriptor[]>(data.Value), "", ""),
            ResultCode.NotFound => new Option<PersonDescriptor[]>(false, 404, null, "", ""),
            ResultCode.Conflict => new Option<PersonDescriptor[]>(false, 409, null, "", ""),
            _ => new Option<PersonDescriptor[]>(false, 500, null, "", "")
        };
    }
    internal async ValueTask<Option<PersonDescriptor>> CreatePerson(PersonDescriptor person, CancellationToken token) {
        var transaction = await _repositoriesCollection.RunTransaction(token);
        try {
            var toCreate = _mapper.Map<PersonOutput>(person);
            // The single mapped person is wrapped in a one-element array, so result.Value[0] below
            // is the created row.
            var result = await _repository.Create(token, [toCreate]);
            // The commit is not gated on the create result. In UpdatePeople it runs only on
            // success.
            await _repositoriesCollection.CommitTransaction(token);
            return result.Success switch {
                ResultCode.Success => new Option<PersonDescriptor>(true, 200, _mapper.Map<PersonDescriptor>(result.Value[0]), "", ""),
                ResultCode.NotFound => new Option<PersonDescriptor>(false, 404, null, "", ""),
                ResultCode.Conflict => new Option<PersonDescriptor>(false, 409, null, "", ""),
                _ => new Option<PersonDescriptor>(false, 500, null, "", "")
            };
        }
        finally {
            transaction?.Dispose();
        }

    }
}
