namespace ixraren.data.am.module.reports.models;

/// <summary>
/// Информация о проходах
/// </summary>
/// <param name="Passages">Проходы</param>
public record struct PassagesInfo(PassageRecord[] Passages);
