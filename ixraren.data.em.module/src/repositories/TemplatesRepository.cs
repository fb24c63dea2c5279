/*
 * Reads the current login's templates through EF Core without change tracking and returns them as
 * mapped output records. GetSingle narrows by optional Id, Name and SerialId and returns either a
 * NotFound result or one mapped template. ListItems and StreamData both walk a window of rows
 * ordered by SerialId, starting at the token's PageOffset, and yield it in chunks of at most 20
 * rows. Each chunk is a separate database query. StreamData applies the same filters as GetSingle,
 * except that an Id which fails to parse adds no condition, and it maps whole entities instead of
 * projecting three columns.
 */
using System.Runtime.CompilerServices;
using AutoMapper;
using ixraren.boilerplate.common.module;
using ixraren.data.em.module.db;
using ixraren.data.em.module.interfaces;
using ixraren.data.em.module.models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace ixraren.data.em.module.repositories;

internal class TemplatesRepository : BaseRepository<TemplateOutput, TemplateFilterOptions, Template>, ITemplatesRepository
{
    public TemplatesRepository(ILogger<TemplatesRepository> logger, IGrpcSession session, EmContext context, IMapper mapper) : base(logger, context, session, mapper)
    {
    }

    public async ValueTask<Result<TemplateOutput>> GetSingle(TemplateFilter filter, CancellationToken token)
    {
        // Every filter adds an AND condition to the per-login scope. An Id that does not parse as
        // a Guid matches no row.
        IQueryable<Template> query = Context.Templates.AsNoTracking().Where(x => x.Login == Login);
        if (!string.IsNullOrEmpty(filter.Id))
        {
            query = Guid.TryParse(filter.Id, out Guid id) ? query.Where(x => x.Id == id) : query.Where(x => false);
        }

        if (!string.IsNullOrEmpty(filter.Name))
        {
            query = query.Where(x => x.Name == filter.Name);
        }

        // Zero means "no SerialId filter", so a SerialId of 0 can never be asked for here.
        if (filter.SerialId != 0)
        {
            query = query.Where(x => x.SerialId == filter.SerialId);
        }

        // The query has no ordering, so when several rows match, the row returned is whichever one
        // the database yields first.
        Template? res = await query.FirstOrDefaultAsync(token);
        if (res == null)
        {
            return new Result<TemplateOutput>(ResultCode.NotFound, default, "Not found");
        }

        return new Result<TemplateOutput>(ResultCode.Success, AutoMapper.Map<TemplateOutput>(res));
    }
    
    public async IAsyncEnumerable<ListResult<TemplateListItemOutput[]>> ListItems(TemplateFilterOptions filter, [EnumeratorCancellation] CancellationToken token)
    {
        IOrderedQueryable<Template> query = Context.Templates.AsNoTracking().Where(x => x.Login == Login).OrderBy(x => x.SerialId);
        // This is the exclusive end index of the window, not a row count. A PageSize of 0 means
        // 100. With offset 40 and size 0 the end is 140, read as five chunks of 20; with offset 40
        // and size 50 the end is 90, read as chunks of 20, 20 and 10.
        int totalCount = filter.Token.PageOffset + (filter.Token.PageSize != 0 ? filter.Token.PageSize : 100);
        int offset = filter.Token.PageOffset;

        const int defaultPageSize = 20;
        
        while (offset < totalCount)
        {
            // For streamed items keep always default page size.
            int actualPageSize = Math.Min(defaultPageSize, totalCount - offset);

            TemplateListItemOutput[] items = await query
                .Skip(offset)
                .Take(actualPageSize)
                .Select(x => new TemplateListItemOutput(x.Id, x.SerialId, x.Name))
                .ToArrayAsync(token);

            // A short but non-empty chunk is still yielded and the loop goes on; only an empty
            // chunk ends the stream before the window end.
            if (items.Length == 0)
            {
                // No more items
                yield break;
            }

            yield return new ListResult<TemplateListItemOutput[]>
            {
                ResponseToken = new() { Count = items.Length, PageOffset = offset, PageSize = actualPageSize },
                Value = items
            };
            
            // Offset always moves by 20, so after a shorter final chunk it reaches or passes the
            // window end and the loop stops.
            offset += defaultPageSize;
        }
    }

    public override async IAsyncEnumerable<ListResult<TemplateOutput[]>> StreamData(TemplateFilterOptions filter, [EnumeratorCancellation] CancellationToken token)
    {
        IQueryable<Template> query = Context.Templates.AsNoTracking().Where(x => x.Login == Login);
        if (!string.IsNullOrEmpty(filter.Filter.Id) && Guid.TryParse(filter.Filter.Id, out Guid id))
        {
            query = query.Where(x => x.Id == id);
        }

        if (!string.IsNullOrEmpty(filter.Filter.Name))
        {
            query = query.Where(x => x.Name == filter.Filter.Name);
        }

        if (filter.Filter.SerialId != 0)
        {
            query = query.Where(x => x.SerialId == filter.Filter.SerialId);
        }
        
        // Ordering is applied after all filters so that Skip and Take page over a stable sequence.
        query = query.OrderBy(x => x.SerialId);
        
        int totalCount = filter.Token.PageOffset + (filter.Token.PageSize != 0 ? filter.Token.PageSize : 100);
        int offset = filter.Token.PageOffset;

        const int defaultPageSize = 20;
        
        while (offset < totalCount)
        {
            // For streamed items keep always default page size.
            int actualPageSize = Math.Min(defaultPageSize, totalCount - offset);
            
            IEnumerable<Template> items = Array.Empty<Template>();
            var asyncEnumerator = query               
                .Skip(offset)
                .Take(actualPageSize)
                .AsAsyncEnumerable()
                .WithCancellation(token)
                .GetAsyncEnumerator();

            // The enumerator is disposed before mapping, so each chunk's query has ended before
            // the next one starts.
            await using (asyncEnumerator)
            {
                while (await asyncEnumerator.MoveNextAsync())
                {
                    Template model = asyncEnumerator.Current;
                    items = items.Append(model);

                }
            }

            // The whole chunk is mapped at once; an empty chunk maps to an empty array, and that
            // ends the stream.
            TemplateOutput[] output = AutoMapper.Map<TemplateOutput[]>(items);
            if (output.Length == 0)
            {
                // No more items
                yield break;
            }
            
            yield return new ListResult<TemplateOutput[]>
            {
                ResponseToken = new() { Count = totalCount, PageOffset = offset, PageSize = actualPageSize },
                Value = output
            };
            
            offset += defaultPageSize;
        }
    }
}
