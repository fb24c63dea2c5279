using System.Collections.Immutable;
using System.ComponentModel.DataAnnotations;
using AutoMapper;

namespace ixraren.data.am.module.models;

/// <summary>
/// Идентификаторы
/// </summary>
public record IdentifierOutput
{
    /// <summary>
    /// Id Идентификатора
    /// </summary>
    public Guid Id { get; init; }

    /// <summary>
    /// Серийный номер идентификатора в АПК
    /// </summary>
    public int SerialId { get; init; }

    /// <summary>
    /// Имя
    /// </summary>
    public string Name { get; init; } = "";

    /// <summary>
    /// Наследовать доступы уровней из данных сотрудника
    /// </summary>
    public bool InheritAccessLevels { get; init; }

    /// <summary>
    /// Блокирован
    /// </summary>
    public bool? Blocked { get; init; }

    /// <summary>
    /// Запрет повторного прохода
    /// </summary>
    public bool? AntiPassBack { get; init; }

    /// <summary>
    /// Размер ключа в семи байтах
    /// 7 - 1 семибайт-код, 15 - 2 семибайт-кода
    /// </summary>
    public int Size { get; init; }

    /// <summary>
    /// Тип карты
    /// </summary>
    public string Type { get; init; } = "";

    /// <summary>
    /// Id сотрудника
    /// </summary>
    public Guid? PersonId { get; init; }

    /// <summary>
    /// Время начала действия
    /// </summary>
    public DateTime? BeginTime { get; init; }

    /// <summary>
    /// Время истечения срока действия
    /// </summary>
    public DateTime? ExpiredTime { get; init; }

    /// <summary>
    /// Уровни доступа
    /// </summary>
    public LevelOutput[] AccessLevels { get; init; } = Array.Empty<LevelOutput>();

    /// <summary>
    /// Уровни доступа, наследованные от сотрудника
    /// </summary>
    public LevelOutput[] InheritedAccessLevels { get; init; } = Array.Empty<LevelOutput>();

    /// <summary>
    /// Дата создания
    /// </summary>
    public DateTime CreatedAt { get; init; }

    /// <summary>
    /// Дата обновления
    /// </summary>
    public DateTime UpdatedAt { get; init; }

    /// <summary>
    /// Идентификатор
    /// </summary>
    public IdentifierCard Identifier { get; init; } = new();
}

/// <summary>
/// Card Identifier
/// </summary>
public record IdentifierCard
{
    /// <summary>
    /// Hex-представление кода карты
    /// </summary>
    public string Code { get; init; } = "";

    /// <summary>
    /// Тип карты, используемый в вендорном ПО.
    /// </summary>
    public string Type { get; init; } = "";

    /// <summary>
    /// Размер кода в семибайтах
    /// </summary>
    public int Size { get; init; }
}

/// <summary>
/// Опции фильтра идентификаторов
/// </summary>
public readonly record struct IdentifierFilterOptions(PageToken Token, Sorting GroupSort, Filter GroupFilter, IdentifierFieldsInclude Includes);

/// <summary>
/// Дополнения идентификаторов
/// </summary>
public readonly record struct IdentifierFieldsInclude
{
    /// <summary>
    /// Включить уровни доступа
    /// </summary>
    public bool IncludeLevels { get; init; }

    /// <summary>
    /// Включить точки доступа
    /// </summary>
    public bool IncludeAccessPoints { get; init; }

    /// <summary>
    /// Включить временные зоны
    /// </summary>
    public bool IncludeTimezones { get; init; }

    /// <summary>
    /// Включить временные интервалы
    /// </summary>
    public bool IncludeTimezoneIntervals { get; init; }
    
    /// <summary>
    /// Включить расширенные параметры
    /// </summary>
    public bool IncludeExtendedParams { get; init; }
    
    /// <summary>
    /// Включить всё
    /// </summary>
    public IdentifierFieldsInclude(bool includeEverything)
    {
        // Every include flag takes the same value, so true turns on all five and false gives the
        // same result as default(IdentifierFieldsInclude), where every flag is false. A new flag
        // added to the struct must also be set here, or this constructor leaves it false even when
        // includeEverything is true. This matters because, as a readonly record struct, two
        // instances compare equal only when all flags match.
        IncludeLevels = includeEverything;
        IncludeAccessPoints = includeEverything;
        // The flags are set independently, so enabling everything can turn on timezones and
        // timezone intervals without checking that levels and access points are on. Mixed
        // combinations, such as intervals without timezones, are possible only through the init
        // setters.
        IncludeTimezones = includeEverything;
        IncludeTimezoneIntervals = includeEverything;
        IncludeExtendedParams = includeEverything;
    }
}
