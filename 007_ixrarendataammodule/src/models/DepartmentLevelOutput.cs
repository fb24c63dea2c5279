namespace ixraren.data.am.module.models;

/// <summary>
/// Результат запроса уровня доступа в департаменте
/// </summary>
public record class DepartmentLevelOutput
{
    /// <summary>
    /// Идентификатор департамента
    /// </summary>
    public Guid DepartmentId { get; init; }

    /// <summary>
    /// Идентификатор уровня доступа
    /// </summary>
    public Guid AccessLevelId { get; init; }
}
