namespace ixraren.data.am.module.models;

/// <summary>
/// Результат запроса департаментов
/// </summary>
public record class DepartmentOutput
{
    /// <summary>
    /// Идентификатор
    /// </summary>
    public Guid Id { get; init; }

    /// <summary>
    /// Серийный номер (идентификатор для бд)
    /// </summary>
    public int SerialId { get; init; }

    /// <summary>
    /// Наименование
    /// </summary>
    public string Name { get; init; } = "";

    /// <summary>
    /// Кем создана запись
    /// </summary>
    public string? WhoCreated { get; init; }

    /// <summary>
    /// Кем обновлена запись
    /// </summary>
    public string? WhoChanged { get; init; }

    /// <summary>
    /// Департамент-родитель
    /// </summary>
    public Guid? DepartmentId {  get; init; }
    /// <summary>
    /// Дата создания
    /// </summary>
    public DateTime CreatedAt { get; init; }

    /// <summary>
    /// Дата обновления
    /// </summary>
    public DateTime UpdatedAt { get; init; }

    /// <summary>
    /// Департаменты
    /// </summary>
    public DepartmentOutput[] Departments { get; init; } = [];

    /// <summary>
    /// Пользователи
    /// </summary>
    public PersonOutput[] People { get; init; } = [];

    /// <summary>
    /// Уровни доступа в департаментах
    /// </summary>
    public LevelOutput[] AccessLevels { get; init; } = [];

    /// <summary>
    /// Доп. параметры
    /// </summary>
    public EntryPropertyOutput[] ExtendedParams { get; init; } = [];
}

/// <summary>
/// Результат запроса департаментов, без вложенных таблиц
/// </summary>
public record class DepartmentNoLinksOutput
{
    /// <summary>
    /// Идентификатор
    /// </summary>
    public Guid Id { get; init; }

    /// <summary>
    /// Серийный номер (идентификатор для бд)
    /// </summary>
    public int SerialId { get; init; }

    /// <summary>
    /// Наименование
    /// </summary>
    public string Name { get; init; } = "";

    /// <summary>
    /// Департамент-родитель
    /// </summary>
    public Guid? DepartmentId {  get; init; }
    /// <summary>
    /// Дата создания
    /// </summary>
    public DateTime CreatedAt { get; init; }

    /// <summary>
    /// Дата обновления
    /// </summary>
    public DateTime UpdatedAt { get; init; }
}
