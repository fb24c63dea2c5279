using System;

namespace ixraren.data.am.module.models;

/// <summary>
/// Параметры фильтрации для департаментов
/// </summary>
/// <param name="Includes">Вложенные таблицы</param>
/// <param name="Token">Пейджинг</param>
/// <param name="GroupSort">Сортировка</param>
/// <param name="GroupFilter">Фильтрация</param>
/// <param name="DepartmentId">Идентификатор родительской группы</param>
public readonly record struct DepartmentFilterOptions(DepartmentFieldsInclude Includes, PageToken Token, Sorting GroupSort, Filter GroupFilter, Guid DepartmentId);

/// <summary>
/// Вложенные таблицы
/// </summary>
public readonly record struct DepartmentFieldsInclude
{
    /// <summary>
    /// Пользователи
    /// </summary>
    public bool IncludePeople { get; init; }

    /// <summary>
    /// Уровни доступа в департаментах
    /// </summary>
    public bool IncludeLevels { get; init; }

    /// <summary>
    /// Департаменты
    /// </summary>
    public bool IncludeDepartments { get; init; }

    /// <summary>
    /// Доп. параметры
    /// </summary>
    public bool IncludeExtendedParams { get; init; }

    /// <summary>
    /// Вложенные таблицы
    /// </summary>
    /// <param name="includeEverything"></param>
    public DepartmentFieldsInclude(bool includeEverything)
    {
        // One flag sets every include, so new DepartmentFieldsInclude(true) loads people, levels,
        // child departments and extra properties together.
        IncludePeople = includeEverything;
        IncludeLevels = includeEverything;
        IncludeDepartments = includeEverything;
        // A new include flag must also be set here, or includeEverything will leave it false; the
        // default struct value loads no related data.
        IncludeExtendedParams = includeEverything;
    }
}
