namespace ixraren.boilerplate.common.module;

/// <summary>
/// Values are stored under string keys, and a caller may read a value back as a base or derived
/// type of the stored one.
/// </summary>
public interface ICache
{
    /// <summary>
    /// Сохраняет значение в кэш. Если данные за ключом типа <typeparamref name="Tin"/>
    /// он них же и будут выводится, иначе, попытается сделать некий каст,
    /// потому уверяюсь, что значения записываемый и возвращаемый являются
    /// родительскими/дочерними.
    /// </summary>
    /// <typeparam name="Tin">Тип сохраняемого значения</typeparam>
    /// <param name="key">Ключ значения</param>
    /// <param name="data">Сохраняемое значения</param>
    Tin Set<Tin>(string key, Tin data);

    /// <summary>
    /// Получить значение из словаря кэша
    /// </summary>
    /// <typeparam name="Tout">Ожидаемый тип данных</typeparam>
    /// <param name="key">Ключ значения</param>
    Tout? Get<Tout>(string key);

    /// <summary>
    /// Получить значение из кэша. Если значение не записано, но определён рефлектор, попытается его заполнить
    /// и вернуть его.
    /// </summary>
    /// <typeparam name="Tout">Ожидаемый тип данных</typeparam>
    /// <param name="key">Ключ значения</param>
    /// <param name="receiver">Возможный рефлектор</param>
    Tout Get<Tout>(string key, Func<Tout> receiver);

    /// <summary>
    /// Получить значение из кэша. Если значение не записано, но определён асинхронный рефлектор, попытается его заполнить
    /// и вернуть его.
    /// </summary>
    /// <typeparam name="Tout">Ожидаемый тип данных</typeparam>
    /// <param name="key">Ключ значения</param>
    /// <param name="receiver">Возможный рефлектор</param>
    /// <param name="token">Токен отмены операции</param>
    ValueTask<Tout> Get<Tout>(string key, Func<CancellationToken, ValueTask<Tout>> receiver, CancellationToken token);

    /// <summary>
    /// Получить значение из кэша. Если значение не записано, кинет исключение
    /// </summary>
    /// <typeparam name="Tout">Ожидаемый тип данных</typeparam>
    /// <param name="key">Ключ значения</param>
    Tout Peek<Tout>(string key);

    /// <summary>
    /// Дождаться вывода значения из кэша. В случае, если значение асинхронное,
    /// будет ожидать асинхронную операцию.
    /// </summary>
    /// <typeparam name="Tout">Ожидаемый тип данных</typeparam>
    /// <param name="key">Ключ значения</param>
    /// <param name="token">Токен отмены операции</param>
    ValueTask<Tout> AwaitResult<Tout>(string key, CancellationToken token);

    /// <summary>
    /// Получить размер записей в кэше
    /// </summary>
    long GetSize();
}
