/*
 * Logs each repository call at debug level with the operation and the name of type T, then
 * forwards the call to the wrapped repository with the same arguments and returns its result
 * unchanged. Nothing is caught here, so exceptions from the wrapped repository reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;
using System.Threading;

namespace ixraren.data.am.module.repositories.decorators;

internal class LoggingRepositoryDecorator<T, TFilter>(
    IRepository<T, TFilter> repository,
    ILogger<LoggingRepositoryDecorator<T, TFilter>> logger)
    : RepositoryDecorator<T, TFilter>(repository)
{
    public override async ValueTask<Result<T>> Get(T model, CancellationToken token)
    {
        // nameof on the generic class gives its plain name without type arguments, so the service
        // tag is the same for every T.
        logger.LogDebug("[{service}] Get {Name}", nameof(LoggingRepositoryDecorator<T, TFilter>), typeof(T).Name);
        // The log line is written before the call, so it appears even when the wrapped call fails.
        return await repository.Get(model, token);
    }

    public override async ValueTask<Result<T[]>> Get(T[] models, CancellationToken token)
    {
        logger.LogDebug("[{service}] Get {Name}[]", nameof(LoggingRepositoryDecorator<T, TFilter>), typeof(T).Name);
        return await repository.Get(models, token);
    }

    public override async ValueTask<ListResult<T[]>> List(ListFilter<TFilter> filter, CancellationToken token)
    {
        logger.LogDebug("[{service}] List {Name}", nameof(LoggingRepositoryDecorator<T, TFilter>), typeof(T).Name);
        return await repository.List(filter, token);
    }

    public override async ValueTask<Result<T[]>> Create(CancellationToken token, params T[] model)
    {
        logger.LogDebug("[{service}] Create {Name}", nameof(LoggingRepositoryDecorator<T, TFilter>), typeof(T).Name);
        return await repository.Create(token, model);
    }

    public override async ValueTask<Result<T[]>> Delete(CancellationToken token, params T[] models)
    {
        logger.LogDebug("[{service}] Delete {Name}", nameof(LoggingRepositoryDecorator<T, TFilter>), typeof(T).Name);
        return await repository.Delete(token, models);
    }

    public override async ValueTask<Result<T[]>> Update(CancellationToken token, params T[] models)
    {
        logger.LogDebug("[{service}] Update {Name}", nameof(LoggingRepositoryDecorator<T, TFilter>), typeof(T).Name);
        return await repository.Update(token, models);
    }

    /// <summary>
    /// This is not an async iterator, so the debug line is written when StreamData is called, even
    /// if the returned sequence is never enumerated, and enumeration goes straight to the wrapped
    /// repository.
    /// </summary>
    public override IAsyncEnumerable<ListResult<T[]>> StreamData(ListFilter<TFilter> filter, CancellationToken token)
    {
        logger.LogDebug("[{service}] Stream {Name}", nameof(LoggingRepositoryDecorator<T, TFilter>), typeof(T).Name);
        return repository.StreamData(filter, token);
    }
}
