/*
 * Maps table department_access_levels: each row links one Department to one AccessLevel by two
 * Guid keys, each paired with its navigation property; Department.DepartmentLevels holds these
 * rows.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace ixraren.data.am.module.models;


[Table("department_access_levels")]
internal class DepartmentLevel
{
    /// <summary>
    /// Идентификатор департамента
    /// </summary>
    [Column("department_id")]
    public Guid DepartmentId { get; set; }
    public Department Department { get; set; }

    /// <summary>
    /// Идентификатор уровня доступа
    /// </summary>
    [Column("access_level_id")]
    public Guid AccessLevelId { get; set; }
    public AccessLevel AccessLevel { get; set; }
}
