/*
 * Combines a readable and a writeable repository behind one IRepository. Each read (Get, List,
 * StreamData) is forwarded to the readable one, and each write (Create, Delete, Update) to the
 * writeable one. Arguments and results pass through unchanged. The TFilter overloads wrap the bare
 * filter with ListFilter.Of before forwarding, so callers need not build a ListFilter themselves.
 */
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;

namespace ixraren.data.am.module.repositories;

internal abstract class Repository<T, TFilter, TIn>: IRepository<T, TFilter>
    where TIn : class, new()
{
    private ReadableRepository<T, TFilter, TIn> readableRepository;
    private WriteableRepository<T, TIn> writeableRepository;

    /// <summary>
    /// Both collaborators are stored as given without a null check, so a missing one only fails on
    /// the first call routed to it.
    /// </summary>
    protected Repository(ReadableRepository<T, TFilter, TIn> readableRepository, WriteableRepository<T, TIn> writeableRepository)
    {
        this.readableRepository = readableRepository;
        this.writeableRepository = writeableRepository;
    }

    public ValueTask<Result<T>> Get(T model, CancellationToken token)
    {
        return readableRepository.Get(model, token);
    }

    public ValueTask<Result<T[]>> Get(T[] models, CancellationToken token)
    {
        return readableRepository.Get(models, token);
    }

    public ValueTask<ListResult<T[]>> List(ListFilter<TFilter> filter, CancellationToken token)
    {
        return readableRepository.List(filter, token);
    }

    public IAsyncEnumerable<ListResult<T[]>> StreamData(ListFilter<TFilter> filter, CancellationToken token)
    {
        return readableRepository.StreamData(filter, token);
    }

    /// <summary>
    /// The page comes from the filter's own Token (ListFilter.Of).
    /// </summary>
    public ValueTask<ListResult<T[]>> List(TFilter filter, CancellationToken token)
    {
        return readableRepository.List(ListFilter.Of(filter), token);
    }

    public IAsyncEnumerable<ListResult<T[]>> StreamData(TFilter filter, CancellationToken token)
    {
        return readableRepository.StreamData(ListFilter.Of(filter), token);
    }

    /// <summary>
    /// With params, callers can pass models one by one; a call with no models forwards an empty
    /// array.
    /// </summary>
    public ValueTask<Result<T[]>> Create(CancellationToken token, params T[] models)
    {
        return writeableRepository.Create(token, models);
    }

    public ValueTask<Result<T[]>> Delete(CancellationToken token, params T[] models)
    {
        return writeableRepository.Delete(token, models);
    }

    public ValueTask<Result<T[]>> Update(CancellationToken token, params T[] models)
    {
        return writeableRepository.Update(token, models);
    }
}
