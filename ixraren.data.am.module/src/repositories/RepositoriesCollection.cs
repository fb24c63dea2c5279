/*
 * Resolves repositories from the dependency-injection container and wraps their work in one
 * database transaction on the shared AmContext. RunTransaction starts the transaction and keeps
 * it, and CommitTransaction commits that same one, so one instance must get the calls in that
 * order.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace ixraren.data.am.module.repositories;

using System.Threading;
using System.Threading.Tasks;

internal class RepositoriesCollection(
	ILoggerFactory loggerFactory,
	IMapper mapper,
	IServiceProvider serviceProvider,
	AmContext context) : IRepositoriesCollection
{
	private readonly IServiceProvider _serviceProvider = serviceProvider;
	private readonly AmContext _context = context;
	private readonly ILoggerFactory _loggerFactory = loggerFactory;
	private readonly IMapper _mapper = mapper;

	/// <summary>
	/// Null until RunTransaction runs, and a later call replaces it.
	/// </summary>
	private IDbContextTransaction _transaction;

	public async ValueTask CommitTransaction(CancellationToken token)
	{
		if (_transaction is not null)
			await _transaction.CommitAsync(token);
	}

	/// <summary>
	/// Both lookups throw when no repository is registered for the type pair or the key.
	/// </summary>
	public IRepository<T, TFilter> GetKeyedRepository<T, TFilter>(string key)
	=> _serviceProvider.GetRequiredKeyedService<IRepository<T, TFilter>>(key);
		

	public IRepository<T, TFilter> GetRepository<T, TFilter>() 
	=> _serviceProvider.GetRequiredService<IRepository<T, TFilter>>();

	public async ValueTask<IDisposable> RunTransaction(CancellationToken token)
	{
		// Returned as IDisposable so the caller can dispose it with using.
		_transaction = await _context.Database.BeginTransactionAsync(token);
		return _transaction;
	}
}
