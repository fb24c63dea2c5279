/*
 * Serves configuration descriptors by turning requests into repository filters, reading pages from
 * the repository, mapping the rows with AutoMapper, and converting repository result codes into
 * Option values that carry HTTP-like statuses (200, 404, 409, 500). GetConfiguration collects all
 * pages into one array, while StreamConfigurations yields one Option per page. SaveConfiguration
 * stamps the session login onto the record. When the descriptor has no id, it first looks up an
 * existing row by name and type so that it can reuse that row's id. DeleteConfiguration streams
 * every matching row and then passes all of them to the repository's Delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using ixraren.boilerplate.common.module;
using ixraren.data.em.module.interfaces;
using ixraren.data.em.module.models;
using ixraren.interactions.em.module.models;

namespace ixraren.interactions.em.module.interactors;

public class ConfigurationsInteractor
{
    private readonly IMapper _mapper;
    private readonly IRepository<ConfigurationOutput, ConfigurationFilterOptions> _repository;
    private readonly IRepositoriesCollection _repositoriesCollection;

    public ConfigurationsInteractor(IMapper mapper,
        IRepository<ConfigurationOutput, ConfigurationFilterOptions> repository,
        IGrpcSession session,
        IRepositoriesCollection repositoriesCollection)
    {
        _mapper = mapper;
        Session = session;
        _repository = repository;
        _repositoriesCollection = repositoriesCollection;
    }

    public IGrpcSession Session { get; }

    /// <summary>
    /// Falls back to an empty string when there is no session or no claims, so a save then stores
    /// "" as the login.
    /// </summary>
    protected string Login => Session?.UserClaims?.Login ?? "";

    internal async ValueTask<Option<Ixraren.Em.ConfigurationDescriptor[]>> GetConfiguration(
        Ixraren.Em.ConfigurationRequest request, CancellationToken token)
    {
        var filter = MapFilter(request);

        // A request without a token reads from offset 0 with pages of 100 rows.
        var filterOptions = new ConfigurationFilterOptions(
            new PageToken(request.Token?.PageOffset ?? 0, request.Token?.PageSize ?? 100),
            filter);

        var dataStream = _repository.StreamData(filterOptions, token);

        var resultData = Array.Empty<Ixraren.Em.ConfigurationDescriptor>().AsEnumerable();

        var success = ResultCode.Success;

        await foreach (var listResult in dataStream)
        {
            // The first failing page's result code is kept, so a later successful page does not
            // hide it. Pages that fail still add their mapped values.
            if (success == ResultCode.Success)
                success = listResult.Success;

            resultData = resultData.Concat(_mapper.Map<Ixraren.Em.ConfigurationDescriptor[]>(listResult.Value));
        }

        // A successful read that produced no rows still reports 404 rather than an empty 200. For
        // example, two Success pages with zero rows each give (false, 404).
        return success switch
        {
            ResultCode.Success => !resultData.Any()
                ? new Option<Ixraren.Em.ConfigurationDescriptor[]>(false, 404)
                : new Option<Ixraren.Em.ConfigurationDescriptor[]>(true, 200, [.. resultData]),
            ResultCode.NotFound => new Option<Ixraren.Em.ConfigurationDescriptor[]>(false, 404),
            ResultCode.Duplicate => new Option<Ixraren.Em.ConfigurationDescriptor[]>(false, 409),
            _ => new Option<Ixraren.Em.ConfigurationDescriptor[]>(false, 500)
        };
    }

    internal async ValueTask<Option<Ixraren.Em.ConfigurationDescriptor>> SaveConfiguration(
        Ixraren.Em.ConfigurationDescriptor descriptor, CancellationToken token)
    {
        var configuration = _mapper.Map<ConfigurationOutput>(descriptor);

        // The login always comes from the current session, replacing whatever the mapper copied
        // from the descriptor.
        configuration = configuration with { Login = Login };

        // An empty id means create-or-match: rows with the same name and type are searched in
        // pages of up to 1000. A non-empty id skips this lookup and keeps the id produced by the
        // mapper.
        if (string.IsNullOrEmpty(descriptor.Id))
        {
            var filterOptions = new ConfigurationFilterOptions(
                new PageToken(0, 1000),
                new ConfigurationFilter("", descriptor.Name, 0, descriptor.Type));

            var dataStream = _repository.StreamData(filterOptions, token);

            var resultData = Array.Empty<Ixraren.Em.ConfigurationDescriptor>().AsEnumerable();

            await foreach (var listResult in dataStream)
            {
                var success = listResult.Success;

                // NotFound is tolerated because having no match only means a new Guid is assigned.
                // Any other failure aborts the save before Update runs: Duplicate returns 409 and
                // everything else returns 500.
                if (success is not ResultCode.Success and not ResultCode.NotFound)
                    return new Option<Ixraren.Em.ConfigurationDescriptor>(false, success == ResultCode.Duplicate ? 409 : 500);

                resultData = resultData.Concat(_mapper.Map<Ixraren.Em.ConfigurationDescriptor[]>(listResult.Value));
            }

            // Name and type are compared again on the mapped rows, and the first exact match
            // supplies the id. Guid.Parse throws if that stored id is not a valid Guid.
            configuration = configuration with { Id = resultData.FirstOrDefault(x => x.Name == descriptor.Name && descriptor.Type == x.Type) is
                { } existing
                ? Guid.Parse(existing.Id)
                : Guid.NewGuid() };
        }

        // Update receives a one-element array, and on success only the first returned row is
        // mapped back to the caller.
        var saveResult = await _repository.Update(token, [configuration]);

        return saveResult.Success switch
        {
            ResultCode.Success =>
                new Option<Ixraren.Em.ConfigurationDescriptor>(true, 200, _mapper.Map<Ixraren.Em.ConfigurationDescriptor>(saveResult.Value.First())),
            ResultCode.NotFound => new Option<Ixraren.Em.ConfigurationDescriptor>(false, 404),
            ResultCode.Duplicate => new Option<Ixraren.Em.ConfigurationDescriptor>(false, 409),
            _ => new Option<Ixraren.Em.ConfigurationDescriptor>(false, 500)
        };
    }

    internal async ValueTask DeleteConfiguration(Ixraren.Em.DeleteConfigurationRequest request, CancellationToken token)
    {
        // Unlike MapFilter, an unset filter case throws here, so an empty delete request never
        // turns into an all-empty filter.
        var filter = request.FilterCase switch
        {
            Ixraren.Em.DeleteConfigurationRequest.FilterOneofCase.Id => new ConfigurationFilter(request.Id, "", 0, ""),
            Ixraren.Em.DeleteConfigurationRequest.FilterOneofCase.SerialId => new ConfigurationFilter("", "", request.SerialId, ""),
            Ixraren.Em.DeleteConfigurationRequest.FilterOneofCase.Name => new ConfigurationFilter("", request.Name, 0, ""),
            _ => throw new ArgumentOutOfRangeException(nameof(request)),
        };

        var filterOptions = new ConfigurationFilterOptions(
            new PageToken(0, 1000),
            filter);

        var dataStream = _repository.StreamData(filterOptions, token);

        var resultData = Array.Empty<ConfigurationOutput>().AsEnumerable();

        // Page result codes are not checked; the values of every page are gathered regardless of
        // success.
        await foreach (var listResult in dataStream)
            resultData = resultData.Concat(listResult.Value);

        // The result of Delete is not inspected, so the method completes the same way whether or
        // not any rows were removed.
        await _repository.Delete(token, [.. resultData]);
    }

    internal async IAsyncEnumerable<Option<Ixraren.Em.ConfigurationDescriptor[]>> StreamConfigurations(
        Ixraren.Em.ConfigurationRequest request, CancellationToken token)
    {
        var filter = MapFilter(request);

        var filterOptions = new ConfigurationFilterOptions(
            new PageToken(request.Token?.PageOffset ?? 0, request.Token?.PageSize ?? 100),
            filter);

        var dataStream = _repository.StreamData(filterOptions, token);

        // Each page is judged on its own. An empty Success page yields 404 partway through the
        // stream, and later pages are still read after a failing one.
        await foreach (var listResult in dataStream)
        {
            var success = listResult.Success;

            // Each yield carries only the rows of its own page.
            var resultData = _mapper.Map<Ixraren.Em.ConfigurationDescriptor[]>(listResult.Value);

            yield return success switch
            {
                ResultCode.Success => !resultData.Any()
                    ? new Option<Ixraren.Em.ConfigurationDescriptor[]>(false, 404)
                    : new Option<Ixraren.Em.ConfigurationDescriptor[]>(true, 200, [.. resultData]),
                ResultCode.NotFound => new Option<Ixraren.Em.ConfigurationDescriptor[]>(false, 404),
                ResultCode.Duplicate => new Option<Ixraren.Em.ConfigurationDescriptor[]>(false, 409),
                _ => new Option<Ixraren.Em.ConfigurationDescriptor[]>(false, 500)
            };
        }
    }

    /// <summary>
    /// An unset filter case falls back to a filter whose strings are empty and whose serial id is
    /// 0, instead of throwing.
    /// </summary>
    private static ConfigurationFilter MapFilter(Ixraren.Em.ConfigurationRequest request) =>
        request.FilterCase switch
        {
            Ixraren.Em.ConfigurationRequest.FilterOneofCase.Id => new ConfigurationFilter(request.Id, "", 0, ""),
            Ixraren.Em.ConfigurationRequest.FilterOneofCase.SerialId => new ConfigurationFilter("", "", request.SerialId, ""),
            Ixraren.Em.ConfigurationRequest.FilterOneofCase.Name => new ConfigurationFilter("", request.Name, 0, ""),
            _ => new ConfigurationFilter("", "", 0, "")
        };

}
