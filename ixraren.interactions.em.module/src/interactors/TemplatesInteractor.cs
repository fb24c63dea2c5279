/*
 * Implements listing, downloading, uploading and deleting templates over ITemplatesRepository,
 * translating protobuf messages through AutoMapper. Template bodies move as streams.
 * StreamTemplate sends one metadata message followed by 3 MiB data chunks. SaveTemplateStream
 * buffers incoming chunks until the one marked last and then saves. The streaming and
 * single-message save paths both end in SaveTemplateCore, which stamps the caller's login,
 * resolves the id and maps repository result codes to HTTP-style status codes, while reads and
 * deletes pick their filter from whichever oneof field the request sets.
 */
using AutoMapper;
using ixraren.boilerplate.common.module;
using ixraren.data.em.module.interfaces;
using ixraren.data.em.module.models;
using ixraren.interactions.em.module.models;
using Google.Protobuf;
using Microsoft.AspNetCore.Http;

namespace ixraren.interactions.em.module.interactors;

public class TemplatesInteractor
{
    /// <summary>
    /// The value is 3 × 1024 × 1024 = 3,145,728 bytes and applies only to StreamTemplate; uploads
    /// accept chunks of whatever size the client sends.
    /// </summary>
    private const int ChunkSize = 3 * 1024 * 1024; // 3 MB
    private readonly IMapper _mapper;
    private readonly ITemplatesRepository _repository;
    public IGrpcSession Session { get; }

    /// <summary>
    /// Falls back to an empty string when there is no session or no user claims, so saves never
    /// pass a null author.
    /// </summary>
    protected string Login => Session?.UserClaims?.Login ?? "";

    public TemplatesInteractor(IMapper mapper, ITemplatesRepository repository, IGrpcSession session)
    {
        _mapper = mapper;
        _repository = repository;
        Session = session;
    }

    internal async ValueTask<Option<Ixraren.Em.ListTemplatesResponse>> ListTemplates(
        Ixraren.Em.ListTemplatesRequest request, CancellationToken token)
    {
        // A missing page token defaults to offset 0 and page size 100.
        var inToken = new PageToken(request.Token?.PageOffset ?? 0, request.Token?.PageSize ?? 100);
        var listOptions = new TemplateFilterOptions(inToken, new TemplateFilter());

        List<Ixraren.Em.TemplateListItem> templates = new();
        int count = 0;
        int lastOffset = inToken.PageOffset;

        // The repository may yield several pages, whose items are concatenated. count sums every
        // page's Count, and lastOffset ends as the final page's offset plus its count: pages at
        // offset 0 with 100 items and offset 100 with 40 items give count 140 and lastOffset 140.
        await foreach (var result in _repository.ListItems(listOptions, token))
        {
            // Any failed page aborts with 500 and discards the items already gathered.
            if (result.Success != ResultCode.Success)
                return new(false, StatusCodes.Status500InternalServerError);

            templates.AddRange(_mapper.Map<Ixraren.Em.TemplateListItem[]>(result.Value));
            count += result.ResponseToken.Count;
            lastOffset = result.ResponseToken.PageOffset + result.ResponseToken.Count;
        }

        var response = new Ixraren.Em.ListTemplatesResponse
        {
            Token = new Ixraren.Em.PageToken
            {
                PageOffset = lastOffset,
                PageSize = inToken.PageSize,
                Count = count
            },
        };
        response.Templates.AddRange(templates);
        return new Option<Ixraren.Em.ListTemplatesResponse>(true, StatusCodes.Status200OK, response);
    }

    internal async IAsyncEnumerable<Ixraren.Em.GetTemplateStreamResponse> StreamTemplate(
        Ixraren.Em.GetTemplateRequest request, [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken token)
    {
        var filter = MapGetFilter(request);

        var result = await _repository.GetSingle(filter, token);

        // A failed lookup ends the stream with no messages at all, not even metadata.
        if (result.Success != ResultCode.Success)
            yield break;

        var data = result.Value;
        // A null body becomes zero bytes, so only the metadata message goes out, with TotalSize 0
        // and no chunk carrying IsLast.
        var bytes = System.Text.Encoding.UTF8.GetBytes(data.Data ?? "");

        yield return new Ixraren.Em.GetTemplateStreamResponse
        {
            Meta = new Ixraren.Em.TemplateMeta
            {
                Id = data.Id.ToString(),
                SerialId = data.SerialId,
                Name = data.Name,
                TotalSize = bytes.Length
            }
        };

        // For example, 7,000,000 bytes give chunks 0 and 1 of 3,145,728 bytes and chunk 2 of
        // 708,544 bytes; IsLast is true only for chunk 2, because 3 × 3,145,728 ≥ 7,000,000.
        for (int i = 0; i * ChunkSize < bytes.Length; i++)
        {
            var chunk = bytes.AsSpan(
                i * ChunkSize,
                Math.Min(ChunkSize, bytes.Length - i * ChunkSize)).ToArray();

            yield return new Ixraren.Em.GetTemplateStreamResponse
            {
                Data = new Ixraren.Em.TemplateDataChunk
                {
                    Chunk = ByteString.CopyFrom(chunk),
                    Index = i,
                    IsLast = (i + 1) * ChunkSize >= bytes.Length
                }
            };
        }
    }

    internal async ValueTask<Option<Ixraren.Em.TemplateListItem>> SaveTemplateStream(
        IAsyncEnumerable<Ixraren.Em.SaveTemplateStreamRequest> requests,
        CancellationToken token)
    {
        Ixraren.Em.SaveTemplateMeta? meta = null;
        var buffer = new MemoryStream();

        try
        {
            bool gotData = false;
            bool streamCompleted = false;

            await foreach (var request in requests.WithCancellation(token))
            {
                // A later Meta message replaces an earlier one, and it may arrive before or after
                // the data chunks.
                if (request.ContentCase == Ixraren.Em.SaveTemplateStreamRequest.ContentOneofCase.Meta)
                {
                    meta = request.Meta;
                }
                else if (request.ContentCase == Ixraren.Em.SaveTemplateStreamRequest.ContentOneofCase.Data)
                {
                    gotData = true;
                    // Chunks are appended in arrival order; their Index field is not consulted.
                    await buffer.WriteAsync(request.Data.Chunk.ToByteArray(), token);

                    // Reading stops at the first chunk marked last, so any messages after it are
                    // never consumed.
                    if (request.Data.IsLast)
                    {
                        break;
                    }
                }
            }

            streamCompleted = true;

            if (meta is null || !gotData || !streamCompleted)
                return new Option<Ixraren.Em.TemplateListItem>(false, 400);

            // Decoding the whole buffer at once keeps multi-byte UTF-8 characters intact even when
            // a chunk boundary splits one.
            string dataStr = System.Text.Encoding.UTF8.GetString(buffer.ToArray());
            return await SaveTemplateCore(meta.Name, meta.Id, dataStr, token);
        }
        finally
        {
            // Disposes the buffer on every exit path, including rejections, exceptions and
            // cancellation.
            buffer.Dispose();
        }
    }

    internal async ValueTask<Option<Ixraren.Em.TemplateListItem>> PutTemplate(
        Ixraren.Em.PutTemplateRequest request, CancellationToken token)
    {
        // A missing template or a blank name is rejected with 400 before the repository is
        // touched.
        if (request.Template is null || string.IsNullOrWhiteSpace(request.Template.Name))
            return new Option<Ixraren.Em.TemplateListItem>(false, 400);

        return await SaveTemplateCore(request.Template.Name, request.Template.Id, request.Template.Data, token);
    }

    private async ValueTask<Option<Ixraren.Em.TemplateListItem>> SaveTemplateCore(
        string name, string id, string data, CancellationToken token)
    {
        // A non-empty id must be a GUID string, otherwise Guid.Parse throws.
        var guid = string.IsNullOrEmpty(id) ? Guid.Empty : Guid.Parse(id);
        var template = new TemplateOutput(guid, 0, name, data, Login, default!, default);
        // Without an id, a template that already has the same name keeps its id, so the save
        // updates it; otherwise a fresh GUID makes a new template.
        if (string.IsNullOrEmpty(id))
        {
            var existing = await FindByName(name, token);

            template = template with { Id = existing?.Id ?? Guid.NewGuid() };
        }

        var result = await _repository.Update(token, template);

        // Success maps the first returned item, while NotFound, Duplicate and any other code
        // become 404, 409 and 500.
        return result.Success switch
        {
            ResultCode.Success => new Option<Ixraren.Em.TemplateListItem>(true, 200, _mapper.Map<Ixraren.Em.TemplateListItem>(result.Value.First())),
            ResultCode.NotFound => new Option<Ixraren.Em.TemplateListItem>(false, 404),
            ResultCode.Duplicate => new Option<Ixraren.Em.TemplateListItem>(false, 409),
            _ => new Option<Ixraren.Em.TemplateListItem>(false, 500)
        };
    }

    internal async ValueTask DeleteTemplate(Ixraren.Em.DeleteTemplateRequest request, CancellationToken token)
    {
        // An unset filter oneof throws NotImplementedException.
        var filter = request.FilterCase switch
        {
            Ixraren.Em.DeleteTemplateRequest.FilterOneofCase.Id => new TemplateFilter(request.Id),
            Ixraren.Em.DeleteTemplateRequest.FilterOneofCase.SerialId => new TemplateFilter(SerialId: request.SerialId),
            Ixraren.Em.DeleteTemplateRequest.FilterOneofCase.Name => new TemplateFilter(Name: request.Name),
            _ => throw new NotImplementedException()
        };

        var result = await _repository.GetSingle(filter, token);

        // When the lookup fails, the method returns without deleting and gives the caller no
        // signal.
        if (result.Success == ResultCode.Success)
        {
            await _repository.Delete(token, result.Value);
        }
    }

    private static TemplateFilter MapGetFilter(Ixraren.Em.GetTemplateRequest request)
    {
        // Uses the same oneof-to-filter mapping as DeleteTemplate, and likewise throws when no
        // filter is set.
        return request.FilterCase switch
        {
            Ixraren.Em.GetTemplateRequest.FilterOneofCase.Id => new TemplateFilter(request.Id),
            Ixraren.Em.GetTemplateRequest.FilterOneofCase.SerialId => new TemplateFilter(SerialId: request.SerialId),
            Ixraren.Em.GetTemplateRequest.FilterOneofCase.Name => new TemplateFilter(Name: request.Name),
            _ => throw new NotImplementedException()
        };
    }

    private async ValueTask<TemplateOutput?> FindByName(string name, CancellationToken token)
    {
        var result = await _repository.GetSingle(new TemplateFilter(Name: name), token);

        // Any non-success result, not just NotFound, yields null, which SaveTemplateCore treats as
        // no existing template.
        return result.Success == ResultCode.Success ? result.Value : null;
    }
}
