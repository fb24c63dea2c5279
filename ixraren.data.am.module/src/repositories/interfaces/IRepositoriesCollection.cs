/*
 * Supplies repositories by entity and filter type, or by string key, and starts and commits
 * transactions.
 */
namespace ixraren.data.am.module.repositories.interfaces;

public interface IRepositoriesCollection
{
    IRepository<T, TFilter> GetRepository<T, TFilter>();
    IRepository<T, TFilter> GetKeyedRepository<T, TFilter>(string key);
    ValueTask<IDisposable> RunTransaction(CancellationToken token);
    ValueTask CommitTransaction(CancellationToken token);
}
