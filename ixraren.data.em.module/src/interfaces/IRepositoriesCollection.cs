/*
 * Hands out repositories by model and filter type. It also starts a transaction, returning an
 * IDisposable, and commits it.
 */
using System.Runtime.CompilerServices;

namespace ixraren.data.em.module.interfaces;

public interface IRepositoriesCollection
{		
	IRepository<T, TFilter> GetRepository<T, TFilter>() where T : struct where TFilter : struct;
	
	ValueTask<IDisposable> RunTransaction(
		 CancellationToken token
	);
	
	ValueTask CommitTransaction(
		 CancellationToken token
	);
	
}
