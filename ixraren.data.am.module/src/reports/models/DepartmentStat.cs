namespace ixraren.data.am.module.reports.models;

/// <summary>
/// Информация по количеству и отделениям
/// </summary>
public record struct DepartmentStat(Guid Id, string Name, int PeopleCount);
