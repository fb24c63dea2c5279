/*
 * Wraps another repository so that failures come back as results instead of exceptions. Each
 * method forwards to the wrapped repository inside a try block. Any exception is logged and
 * replaced by a result whose Success is ResultCode.InternalError and whose Value is an empty
 * array, or default for the single-model Get. Streaming forwards batches one at a time; if
 * fetching the next batch throws, it yields one such error result and then ends the stream.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;
using System.Threading;

namespace ixraren.data.am.module.repositories.decorators;

/// <summary>
/// The primary constructor parameter repository is passed to the base class and is also used
/// directly by every override here.
/// </summary>
internal class ExceptionHandlingRepositoryDecorator<T, TFilter>(
    IRepository<T, TFilter> repository,
    ILogger<ExceptionHandlingRepositoryDecorator<T, TFilter>> logger)
    : RepositoryDecorator<T, TFilter>(repository)
{
    public override async ValueTask<Result<T>> Get(T model, CancellationToken token)
    {
        try
        {
            // Awaiting inside the try is what lets faults of the returned ValueTask reach the
            // catch; returning the ValueTask unawaited would let them pass to the caller.
            return await repository.Get(model, token);
        }
        catch (Exception e)
        {
            // Every exception type is caught, so an OperationCanceledException raised through the
            // token is also reported as InternalError.
            logger.LogError(e, "[{service}] Failed to get entity", nameof(ExceptionHandlingRepositoryDecorator<T, TFilter>));
            // Value here is default(T): null for a class model, all fields zeroed for a struct. Only
            // Success tells it apart from a real result.
            return new Result<T>
            {
                Value = default,
                Success = ResultCode.InternalError
            };
        }
    }

    public override async ValueTask<Result<T[]>> Get(T[] models, CancellationToken token)
    {
        try
        {
            return await repository.Get(models, token);
        }
        catch (Exception e)
        {
            logger.LogError(e, "[{service}] Failed to get entities", nameof(ExceptionHandlingRepositoryDecorator<T, TFilter>));
            // Using an empty array instead of null lets callers read Value without a null check,
            // even on failure.
            return new Result<T[]>
            {
                Value = [],
                Success = ResultCode.InternalError
            };
        }
    }

    public override async ValueTask<ListResult<T[]>> List(ListFilter<TFilter> filter, CancellationToken token)
    {
        try
        {
            return await repository.List(filter, token);
        }
        catch (Exception e)
        {
            logger.LogError(e, "[{service}] Failed to list entities", nameof(ExceptionHandlingRepositoryDecorator<T, TFilter>));

            return new ListResult<T[]>
            {
                Value = [],
                Success = ResultCode.InternalError
            };
        }
    }

    public override async ValueTask<Result<T[]>> Create(CancellationToken token, params T[] models)
    {
        try
        {
            return await repository.Create(token, models);
        }
        catch (Exception e)
        {
            logger.LogError(e, "[{service}] Failed to create entities", nameof(ExceptionHandlingRepositoryDecorator<T, TFilter>));
            return new Result<T[]>
            {
                Value = [],
                Success = ResultCode.InternalError
            };
        }
    }

    public override async ValueTask<Result<T[]>> Update(CancellationToken token, params T[] models)
    {
        try
        {
            return await repository.Update(token, models);
        }
        catch (Exception e)
        {
            logger.LogError(e, "[{service}] Failed to update entities", nameof(ExceptionHandlingRepositoryDecorator<T, TFilter>));
            return new Result<T[]>
            {
                Value = [],
                Success = ResultCode.InternalError
            };
        }
    }

    public override async ValueTask<Result<T[]>> Delete(CancellationToken token, params T[] models)
    {
        try
        {
            return await repository.Delete(token, models);
        }
        catch (Exception e)
        {
            logger.LogError(e, "[{service}] Failed to delete entities", nameof(ExceptionHandlingRepositoryDecorator<T, TFilter>));
            return new Result<T[]>
            {
                Value = [],
                Success = ResultCode.InternalError
            };
        }
    }

    public override async IAsyncEnumerable<ListResult<T[]>> StreamData(ListFilter<TFilter> filter, [EnumeratorCancellation] CancellationToken token)
    {
        // Only MoveNextAsync and Current are inside the try; getting the enumerator and disposing
        // it when the method ends are not guarded.
        await using IAsyncEnumerator<ListResult<T[]>> enumerator = repository.StreamData(filter, token).GetAsyncEnumerator(token);
        bool hasNext;

        // C# does not allow yield return inside a try block that has a catch, so each step stores
        // its result and yields it after the try.
        do 
        {
            ListResult<T[]> result;
            bool hasResult;

            try
            {
                hasNext = await enumerator.MoveNextAsync();
                result = enumerator.Current;
                // When MoveNextAsync returns false the stream has ended and Current holds no
                // batch, so nothing is yielded for that step.
                hasResult = hasNext;
            }
            catch (Exception e)
            {
                logger.LogError(e, "[{service}] Failed to stream entities", nameof(ExceptionHandlingRepositoryDecorator<T, TFilter>));
                result = new ListResult<T[]>
                {
                    Value = [],
                    Success = ResultCode.InternalError
                };
                // For example, if the source yields two batches and then throws, the consumer gets
                // those two batches, then this error result, and then the end of the stream.
                hasNext = false;
                hasResult = true;
            }

            if (hasResult) 
            {
                yield return result;
            }
        } while (hasNext);
    }
}
