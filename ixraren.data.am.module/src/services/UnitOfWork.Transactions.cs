/*
 * Saves the tracked context, then passes a snapshot of its detected changes to the tracking
 * repository. It also opens, commits or rolls back a database transaction held in the shared
 * _transaction field.
 */
#nullable enable

#region usings

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.extensions;

#endregion

namespace ixraren.data.am.module.services;

internal partial class UnitOfWork
{
    public async ValueTask SaveChanges(CancellationToken token)
    {
        var collection = new List<Changes<object>>();
        collection.AddRange(_context.DetectChanges());
        var changes = collection.ToArray();
        // The changes are copied to an array before the save. The push runs only if
        // SaveChangesAsync returns without throwing.
        await _context.SaveChangesAsync(token);
        await _trackingRepository.Push(changes);
    }

    public async ValueTask<IAsyncDisposable> RunTransaction(CancellationToken token)
    {
        _transaction = await _context.Database.BeginTransactionAsync(token);
        return _transaction;
    }

    public async ValueTask CommitTransaction(CancellationToken token)
    {
        // Commit and rollback do nothing if RunTransaction was never called on this instance.
        if (_transaction is null) return;
        await _transaction.CommitAsync(token);
    }

    public async ValueTask RollbackTransaction(CancellationToken token)
    {
        if (_transaction is null) return;
        await _transaction.RollbackAsync(token);
    }
}
