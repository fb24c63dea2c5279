using ixraren.data.am.module.models;

namespace ixraren.data.am.module.repositories.interfaces;

/// <summary>
/// Each model passed is one pair to link or unlink.
/// </summary>
public interface ILinkRepository<T>
{
    /// <summary>
    /// Метод создает связи <see cref="Link"/> между соответствующей сущностью и набором сущностей.
    /// </summary>
    /// <param name="models">Набор пар сущностей для которых устанавливается связь.</param>
    /// <param name="token">Токен отмены операции.</param>
    ValueTask Link(CancellationToken token, params T[] models);

    /// <summary>
    /// Метод удаляет связи <see cref="Link"/> между соответствующей сущностью и набором сущностей.
    /// </summary>
    /// <param name="models">Набор пар сущностей для которых удаляется связь.</param>
    /// <param name="token">Токен отмены операции.</param>
    ValueTask Unlink(CancellationToken token, params T[] models);
}
