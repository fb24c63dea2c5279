/*
 * Streams one login's configuration records as pages of output models. The query keeps only rows
 * for the caller's login and applies any filter fields that are set, then orders by SerialId. It
 * reads in chunks of at most 20 rows, from the requested offset up to offset plus page size. Each
 * non-empty chunk is yielded as a ListResult, and an empty chunk ends the stream.
 */
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using ixraren.boilerplate.common.module;
using ixraren.data.em.module.db;
using ixraren.data.em.module.models;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace ixraren.data.em.module.repositories;

internal class ConfigRepository : BaseRepository<ConfigurationOutput, ConfigurationFilterOptions, Configuration>
{
    public ConfigRepository(ILogger<ConfigRepository> logger, IGrpcSession session, EmContext context, IMapper mapper) 
    : base(logger, context, session, mapper)
    {

    }

    public override async IAsyncEnumerable<ListResult<ConfigurationOutput[]>> StreamData(ConfigurationFilterOptions filter, [EnumeratorCancellation] CancellationToken token)
    {
        var data = this.Context.Configurations.AsNoTracking();
        // A page size of zero means 100 rows, so PageOffset 40 gives a total of 140 and chunks
        // starting at 40, 60, 80, 100 and 120.
        var limit = filter.Token.PageSize != 0 ? filter.Token.PageSize : 100;
        var total = filter.Token.PageOffset + limit;
        var offset = filter.Token.PageOffset;
        data = data.Where(x => x.Login == Login);

        //optional queries
        if (!string.IsNullOrEmpty(filter.Filter.Id)) data = Guid.TryParse(filter.Filter.Id, out var id) ? data.Where(x => x.Id == id) : data.Where(x => false);
        if(!string.IsNullOrEmpty(filter.Filter.Name)) data = data.Where(x => x.Name == filter.Filter.Name);
        if(filter.Filter.SerialId != 0) data = data.Where(x => x.SerialId == filter.Filter.SerialId);
        if(!string.IsNullOrEmpty(filter.Filter.Type)) data = data.Where(x => x.Type == filter.Filter.Type);

        // Ordering by SerialId gives Skip and Take a defined order across the separate queries run
        // for each chunk.
        data = data.OrderBy(x => x.SerialId); 

        while (offset < total)
        {
            // The last chunk shrinks to what remains: PageSize 30 from offset 0 reads 20 rows,
            // then 10.
            var take = int.Min(20, total - offset);
            var d = Array.Empty<Configuration>();
            await foreach (var d2 in data.Skip(offset).Take(take).AsAsyncEnumerable().WithCancellation(token))
            {
                d = d.Append(d2).ToArray();
            }
            var mapped = AutoMapper.Map<ConfigurationOutput[]>(d);
            if(mapped.Length == 0) yield break;
            var entities = new ListResult<ConfigurationOutput[]>()
            {
                ResponseToken = new() { Count = total, PageOffset = offset, PageSize = take },
                Value = mapped
            };
            yield return entities;
            offset += 20; 
        }
    }
}
