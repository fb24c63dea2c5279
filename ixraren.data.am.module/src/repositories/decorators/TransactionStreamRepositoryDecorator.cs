/*
 * Runs another repository's streaming read inside a database transaction at RepeatableRead
 * isolation, so rows the inner stream has read cannot be changed by other transactions until the
 * stream ends. Only StreamData is overridden here.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;

using Microsoft.EntityFrameworkCore;

using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using System.Threading;

namespace ixraren.data.am.module.repositories.decorators;

internal class TransactionStreamRepositoryDecorator<T, TFilter> : RepositoryDecorator<T,TFilter>
{
    private readonly IRepository<T, TFilter> repository;
    private readonly AmContext _context;

    public TransactionStreamRepositoryDecorator(IRepository<T, TFilter> repository, AmContext context) : base(repository)
    {
        this.repository = repository;
        _context = context;
    }

    public override async IAsyncEnumerable<ListResult<T[]>> StreamData(ListFilter<TFilter> filter, [EnumeratorCancellation] CancellationToken token)
    {
        // Because this is an async iterator, the transaction starts on the first MoveNextAsync,
        // not when StreamData is called.
        var transaction = await _context.Database.BeginTransactionAsync(IsolationLevel.RepeatableRead, token);
        // The transaction is disposed without a commit once enumeration finishes or the consumer
        // stops early and disposes the enumerator.
        using (transaction)
        {
            await foreach (var result in repository.StreamData(filter, token))
            {
                yield return result;
            }
        }
    }
}
