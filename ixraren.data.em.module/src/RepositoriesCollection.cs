/*
 * Hands out repositories and controls one transaction over a scoped EmContext. Repositories come
 * from the injected provider, so in one scope they share this context and join the transaction
 * RunTransaction opened on it. The caller disposes the returned handle after CommitTransaction.
 */
using ixraren.data.em.module.db;
using ixraren.data.em.module.interfaces;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.DependencyInjection;

namespace ixraren.data.em.module;

internal class RepositoriesCollection : IRepositoriesCollection
{
    private readonly EmContext _context;
    private readonly IServiceProvider _serviceProvider;
    /// <summary>
    /// The latest transaction begun; it stays null until RunTransaction runs, and while null
    /// CommitTransaction does nothing.
    /// </summary>
    private IDbContextTransaction? _transaction;


    public RepositoriesCollection(EmContext context, IServiceProvider serviceProvider)
    {
        _context = context;
        _serviceProvider = serviceProvider;
    }


    public IRepository<T, TFilter> GetRepository<T, TFilter>() where T : struct where TFilter : struct
    {
        return _serviceProvider.GetRequiredService<IRepository<T, TFilter>>();
    }


    public async ValueTask<IDisposable> RunTransaction(CancellationToken token)
    {
        _transaction = await _context.Database.BeginTransactionAsync(token);
        return _transaction;
    }


    public async ValueTask CommitTransaction(CancellationToken token)
    {
        if (_transaction != null) await _transaction.CommitAsync(token);
    }
}
