using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;

namespace ixraren.data.am.module.repositories;

/// <summary>
/// Serves a link repository through IRepository: Create and Update link (property values are
/// upserted), Delete unlinks. Reads go to the readable repository when one is given. Like the link
/// repository, it only stages changes.
/// </summary>
internal class LinkRepository<T, TFilter>(
    ILinkRepository<T> link,
    IReadableRepository<T, TFilter>? readable = null
) : IRepository<T, TFilter>
{
    private IReadableRepository<T, TFilter> Readable => readable ?? throw new NotSupportedException();

    public ValueTask<Result<T>> Get(T model, CancellationToken token) => Readable.Get(model, token);

    public ValueTask<Result<T[]>> Get(T[] models, CancellationToken token) => Readable.Get(models, token);

    public ValueTask<ListResult<T[]>> List(ListFilter<TFilter> filter, CancellationToken token) => Readable.List(filter, token);

    public IAsyncEnumerable<ListResult<T[]>> StreamData(ListFilter<TFilter> filter, CancellationToken token) => Readable.StreamData(filter, token);

    /// <summary>
    /// The page comes from the filter's own Token (ListFilter.Of), as in Repository.
    /// </summary>
    public ValueTask<ListResult<T[]>> List(TFilter filter, CancellationToken token)
        => List(ListFilter.Of(filter), token);

    public IAsyncEnumerable<ListResult<T[]>> StreamData(TFilter filter, CancellationToken token)
        => StreamData(ListFilter.Of(filter), token);

    public async ValueTask<Result<T[]>> Create(CancellationToken token, params T[] models)
    {
        await link.Link(token, models);
        return new Result<T[]> { Success = ResultCode.Success, Value = models };
    }

    public ValueTask<Result<T[]>> Update(CancellationToken token, params T[] models) => Create(token, models);

    public async ValueTask<Result<T[]>> Delete(CancellationToken token, params T[] models)
    {
        await link.Unlink(token, models);
        return new Result<T[]> { Success = ResultCode.Success, Value = models };
    }
}
