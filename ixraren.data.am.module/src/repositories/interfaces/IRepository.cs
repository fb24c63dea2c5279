using ixraren.data.am.module.models;

namespace ixraren.data.am.module.repositories.interfaces;

/// <summary>
/// Read and write access to one kind of model. Listing takes either the bare filter options, whose
/// own Token pages the result, or a ListFilter that carries the page token beside them.
/// </summary>
public interface IRepository<T, TFilter> : IReadableRepository<T, TFilter>, IWriteableRepository<T>
{
    ValueTask<ListResult<T[]>> List(TFilter filter, CancellationToken token);

    IAsyncEnumerable<ListResult<T[]>> StreamData(TFilter filter, CancellationToken token);
}
