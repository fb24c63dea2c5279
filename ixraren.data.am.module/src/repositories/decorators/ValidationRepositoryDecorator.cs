/*
 * Stops calls that carry no models before they reach the wrapped repository, returning an empty
 * result instead; non-empty calls pass through unchanged. Get reports the empty case as Success,
 * while Create, Delete and Update report NotFound.
 */
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;

using System;
using System.Threading;
using System.Threading.Tasks;

using ResultCode = ixraren.data.am.module.models.ResultCode;

namespace ixraren.data.am.module.repositories.decorators;

internal class ValidationRepositoryDecorator<T, TFilter>: RepositoryDecorator<T,TFilter>
{
    private readonly IRepository<T, TFilter> repository;

    public ValidationRepositoryDecorator(IRepository<T, TFilter> repository) : base(repository)
    {
        this.repository = repository;
    }

    public override async ValueTask<Result<T[]>> Get(T[] models, CancellationToken token)
    {
        // An empty lookup is answered with an empty Success result, so callers need no special
        // case for it.
        if (models.Length is 0)
            return new Result<T[]>
            {
                Value = Array.Empty<T>(),
                Success = ResultCode.Success
            };

        // Non-empty arrays go to the inner repository as they are; a null array throws here at
        // Length before any call is made.
        return await repository.Get(models, token);
    }

    public override async ValueTask<Result<T[]>> Create(CancellationToken token, params T[] models)
    {
        // With nothing to create, the call ends here with NotFound and an empty value, and the
        // inner repository is never called.
        if (models.Length is 0)
            return new Result<T[]>
            {
                Value = Array.Empty<T>(),
                Success = ResultCode.NotFound
            };

        return await repository.Create(token, models);
    }

    public override async ValueTask<Result<T[]>> Delete(CancellationToken token, params T[] models)
    {
        // Deleting nothing gives the same NotFound result, again without calling the inner
        // repository.
        if (models.Length is 0)
            return new Result<T[]>
            {
                Value = Array.Empty<T>(),
                Success = ResultCode.NotFound
            };

        return await repository.Delete(token, models);
    }

    public override async ValueTask<Result<T[]>> Update(CancellationToken token, params T[] models)
    {
        // Updating nothing likewise returns NotFound with an empty value.
        if (models.Length is 0)
            return new Result<T[]>
            {
                Value = Array.Empty<T>(),
                Success = ResultCode.NotFound
            };

        return await repository.Update(token, models);
    }
}
