using System.Collections.Immutable;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using AutoMapper;

namespace ixraren.data.am.module.models;

/// <summary>
/// Модель идентификаторов
/// </summary>
[Table("identifiers")]
internal class Identifier
{
    /// <summary>
    /// Идентификатор
    /// </summary>
    [Column("id")]
    public Guid Id { get; set; }

    /// <summary>
    /// Серийный номер идентификатора в АПК
    /// </summary>
    [Column("serial_id")]
    public int SerialId { get; set; }

    /// <summary>
    /// Имя
    /// </summary>
    [Column("name")]
    public string Name { get; set; } = "";

    /// <summary>
    /// Код в виде 16-ричного представления, 14 байт
    /// </summary>
    [Column("code")]
    public string Code { get; set; } = "";

    /// <summary>
    /// Тип карты на ПЛК.
    /// </summary>
    [Column("type")]
    public string Type { get; set; } = "";

    /// <summary>
    /// Блокирован
    /// </summary>
    [Column("blocked")]
    public bool? Blocked { get; set; }

    /// <summary>
    /// Запрет повторного прохода
    /// </summary>
    [Column("anti_pass_back")]
    public bool? AntiPassBack { get; set; }

    /// <summary>
    /// Размер ключа в семи байтах
    /// 7 - 1 семибайт-код, 15 - 2 семибайт-кода
    /// </summary>
    [Column("size")]
    public int Size { get; set; }

    /// <summary>
    /// Время, когда идентификатор начинает работать
    /// </summary>
    [Column("begin_time")]
    public DateTime? BeginTime { get; set; }

    /// <summary>
    /// Время истечения срока действия
    /// </summary>
    [Column("expired_time")]
    public DateTime? ExpiredTime { get; set; }

    /// <summary>
    /// Наследовать доступы уровней из данных сотрудника
    /// </summary>
    [Column("inherit_access_levels")]
    public bool InheritAccessLevels { get; set; } = false;

    /// <summary>
    /// ID Сотрудника
    /// </summary>
    [Column("person_id")]
    public Guid? PersonId { get; set; }

    /// <summary>
    /// Данные о сотруднике
    /// </summary>
    public Person? Person { get; }

    /// <summary>
    /// Уровни доступа
    /// </summary>
    public ICollection<AccessLevel> AccessLevels { get; set; } = new List<AccessLevel>();

    /// <summary>
    /// Уровни доступа, наследованные от сотрудника и его подразделения
    /// </summary>
    [NotMapped]
    public ICollection<AccessLevel> InheritedAccessLevels => this.Person?.AccessLevels
        .Concat(this.Person.Department?.AccessLevels ?? new List<AccessLevel>())
        .DistinctBy(x => x.Id)
        .ToList() ?? new List<AccessLevel>();

    /// <summary>
    /// Уровни доступа идентификатора
    /// </summary>
    public ICollection<IdentifierLevel> IdentifierLevels { get; set; } = new List<IdentifierLevel>();

    /// <summary>
    /// Расширенные параметры карты
    /// </summary>
    public ICollection<IdentifierProperty> ExtendedParams { get; set; } = new List<IdentifierProperty>();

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
}
