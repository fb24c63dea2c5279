using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;
using ixraren.data.am.module.services;

namespace ixraren.data.am.module.repositories.decorators;

/// <summary>
/// The repositories only stage their changes, while callers of IRepository expect every write to be
/// kept; this decorator saves the unit of work after each Create, Update and Delete, which also
/// pushes the changes to tracking.
/// </summary>
internal class SaveChangesRepositoryDecorator<T, TFilter>(
    IRepository<T, TFilter> repository,
    IUnitOfWork unitOfWork
) : RepositoryDecorator<T, TFilter>(repository)
{
    public override async ValueTask<Result<T[]>> Create(CancellationToken token, params T[] models)
    {
        var result = await base.Create(token, models);
        await unitOfWork.SaveChanges(token);
        return result;
    }

    public override async ValueTask<Result<T[]>> Update(CancellationToken token, params T[] models)
    {
        var result = await base.Update(token, models);
        await unitOfWork.SaveChanges(token);
        return result;
    }

    public override async ValueTask<Result<T[]>> Delete(CancellationToken token, params T[] models)
    {
        var result = await base.Delete(token, models);
        await unitOfWork.SaveChanges(token);
        return result;
    }
}
