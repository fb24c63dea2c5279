/*
 * Read side of a repository. Get looks up one model or an array of them, List returns a filtered
 * ListResult, and StreamData yields ListResult batches asynchronously for the same filter type.
 */
using ixraren.data.am.module.models;

namespace ixraren.data.am.module.repositories.interfaces;

public interface IReadableRepository<T, TFilter>
{
    ValueTask<Result<T>> Get(T model, CancellationToken token);

    ValueTask<Result<T[]>> Get(T[] models, CancellationToken token);

    ValueTask<ListResult<T[]>> List(ListFilter<TFilter> filter, CancellationToken token);

    IAsyncEnumerable<ListResult<T[]>> StreamData(ListFilter<TFilter> filter, CancellationToken token);
}
