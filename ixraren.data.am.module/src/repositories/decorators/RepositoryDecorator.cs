/*
 * Wraps another repository and forwards every IRepository call to it unchanged, so a subclass
 * overrides only the virtual members it wants to extend and everything else passes straight
 * through. Each overload of List and StreamData forwards on its own, so overriding the ListFilter
 * form does not change what the TFilter form does.
 */
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;

namespace ixraren.data.am.module.repositories.decorators;

internal abstract class RepositoryDecorator<T, TFilter>(
    IRepository<T, TFilter> repository
) : IRepository<T, TFilter>
{
    /// <summary>
    /// The inner repository that every call ends in; because the field is private, subclasses reach
    /// it only through base calls.
    /// </summary>
    private readonly IRepository<T, TFilter> repository = repository;

    public virtual ValueTask<Result<T>> Get(T model, CancellationToken token)
        => repository.Get(model, token);

    public virtual ValueTask<Result<T[]>> Get(T[] models, CancellationToken token)
        => repository.Get(models, token);

    public virtual ValueTask<ListResult<T[]>> List(ListFilter<TFilter> filter, CancellationToken token)
        => repository.List(filter, token);

    public virtual ValueTask<Result<T[]>> Create(CancellationToken token, params T[] model)
        => repository.Create(token, model);

    public virtual ValueTask<Result<T[]>> Delete(CancellationToken token, params T[] models)
        => repository.Delete(token, models);

    public virtual ValueTask<Result<T[]>> Update(CancellationToken token, params T[] models)
        => repository.Update(token, models);

    public virtual IAsyncEnumerable<ListResult<T[]>> StreamData(ListFilter<TFilter> filter, CancellationToken token)
        => repository.StreamData(filter, token);

    public virtual ValueTask<ListResult<T[]>> List(TFilter filter, CancellationToken token)
        => repository.List(filter, token);

    public virtual IAsyncEnumerable<ListResult<T[]>> StreamData(TFilter filter, CancellationToken token)
        => repository.StreamData(filter, token);
}
