namespace ixraren.data.am.module.reports.models;

/// <summary>
/// Отчет
/// </summary>
/// <typeparam name="T">Тип записи</typeparam>
public record Report<T>(T[] Records, DateTime CreatedAt, TimeSpan Processing);
