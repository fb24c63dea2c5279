namespace ixraren.data.am.module.models;

/// <summary>
/// Результат запроса уровня доступа в департаменте
/// </summary>
public record class DepartmentLevelOutput
{
    public DepartmentLevelOutput() { }

    public DepartmentLevelOutput(Guid departmentId, Guid accessLevelId) =>
        (DepartmentId, AccessLevelId) = (departmentId, accessLevelId);

    /// <summary>
    /// Идентификатор департамента
    /// </summary>
    public Guid DepartmentId { get; init; }

    /// <summary>
    /// Идентификатор уровня доступа
    /// </summary>
    public Guid AccessLevelId { get; init; }
}
