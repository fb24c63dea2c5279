using System.ComponentModel.DataAnnotations.Schema;

namespace ixraren.data.am.module.models;


/// <summary>
/// Entity for the departments table; departments form a tree through DepartmentId, and a null
/// DepartmentId marks a top-level department. The collections start empty so unloaded relations
/// read as empty, not null.
/// </summary>
[Table("departments")]
internal class Department
{
    /// <summary>
    /// Идентификатор
    /// </summary>
    [Column("id")]
    public Guid Id { get; set; }

    /// <summary>
    /// Серийный номер (идентификатор для бд)
    /// </summary>
    [Column("serial_id")]
    public int SerialId { get; set; }

    /// <summary>
    /// Наименование
    /// </summary>
    [Column("name")]
    public string Name { get; set; } = "";

    #region Relashions

    /// <summary>
    /// Департамент-родитель
    /// </summary>
    [Column("department_id")]
    public Guid? DepartmentId {  get; set; }
    /// <summary>
    /// Navigation for DepartmentId; stays null unless loaded, so a null Parent does not by itself
    /// mean the department has no parent.
    /// </summary>
    public Department? Parent { get; set; }

    /// <summary>
    /// Департаменты
    /// </summary>
    public ICollection<Department> Departments { get; set; } = [];

    /// <summary>
    /// Пользователи
    /// </summary>
    public ICollection<Person> People { get; set; } = [];

    /// <summary>
    /// Уровни доступа
    /// </summary>
    public ICollection<AccessLevel> AccessLevels { get; set; } = [];

    /// <summary>
    /// Расширенные параметры
    /// </summary>
    public ICollection<DepartmentProperty> ExtendedParams { get; set; } = [];

    /// <summary>
    /// Уровни доступа в департаментах
    /// </summary>
    public ICollection<DepartmentLevel> DepartmentLevels { get; set; } = [];

    #endregion

    /// <summary>
    /// Дата создания
    /// </summary>
    [Column("created_at")]
    public DateTime CreatedAt { get; set; }

    /// <summary>
    /// Дата обновления
    /// </summary>
    [Column("updated_at")]
    public DateTime UpdatedAt { get; set; }

    /// <summary>
    /// Кем создана запись
    /// </summary>
    [Column("who_created")]
    public string? WhoCreated { get; set; }

    /// <summary>
    /// Кем обновлена запись
    /// </summary>
    [Column("who_changed")]
    public string? WhoChanged { get; set; }
}
