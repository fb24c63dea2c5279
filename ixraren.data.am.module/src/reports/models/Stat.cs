namespace ixraren.data.am.module.reports.models;

/// <summary>
/// Статистика
/// </summary>
/// <typeparam name="T">Тип записи</typeparam>
/// <param name="GlobalCount">Глобальное количество записей</param>
/// <param name="Records">Записи на странице</param>
/// <param name="CreatedAt">Дата создания</param>
/// <param name="Processing">Время обработки запроса</param>
public record Stat<T>(int GlobalCount, T[] Records, DateTime CreatedAt, TimeSpan Processing);
