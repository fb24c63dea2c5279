/*
 * Push is internal, so code outside this assembly cannot call it with Changes. GetUpdates is
 * public and reads changes from either a Guid request or a DateRange request.
 */
using ixraren.data.am.module.models;

namespace ixraren.data.am.module.repositories.interfaces;

public interface ITrackingRepository
{
    // Internal methods
    internal ValueTask Push<T>(Changes<T> changes);
    internal ValueTask Push<T>(IReadOnlyCollection<Changes<T>> changes);
    ValueTask<ChangesResponse> GetUpdates(ChangesRequest<Guid> request, CancellationToken token);
    ValueTask<ChangesResponse> GetUpdates(ChangesRequest<DateRange> request, CancellationToken token);
}
