using ixraren.data.am.module.models;

namespace ixraren.data.am.module.repositories.interfaces;

/// <summary>
/// All methods take a batch and return the batch result.
/// </summary>
public interface IWriteableRepository<T>
{
    /// <summary>
    /// Метод создает сущность.
    /// </summary>
    /// <param name="models">Набор сущностей.</param>
    /// <param name="token">Токен отмены операции.</param>
    ValueTask<Result<T[]>> Create(CancellationToken token, params T[] models);

    /// <summary>
    /// Метод удаляет сущность.
    /// </summary>
    /// <param name="models">Набор сущностей.</param>
    /// <param name="token">Токен отмены операции.</param>
    ValueTask<Result<T[]>> Delete(CancellationToken token, params T[] models);

    /// <summary>
    /// Метод обновляет сущность.
    /// </summary>
    /// <param name="models">Набор сущностей.</param>
    /// <param name="token">Токен отмены операции.</param>
    ValueTask<Result<T[]>> Update(CancellationToken token, params T[] models);
}
