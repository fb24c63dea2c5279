/*
 * Immutable record describing a person for output: identity, contact details, access flags,
 * validity and audit times, arrays of related access levels, identifiers, biometrics, PIN codes,
 * vehicles and extended parameters, and optional department, photo and thumbnail objects.
 */
using System;

namespace ixraren.data.am.module.models;

public record PersonOutput
{
    public Guid Id { get; init; }
    public int SerialId { get; init; }

    /// <summary>
    /// These three names default to an empty string, so an unset value reads as "" rather than
    /// null.
    /// </summary>
    public string Name { get; init; } = "";
    public string Surname { get; init; } = "";
    public string Patronymic { get; init; } = "";
    public string? Address { get; init; }
    public string? PhoneNumber { get; init; }
    public string? Email { get; init; }
    public int? Type { get; init; }

    public bool InheritAccessLevels { get; init; }
    public bool HasPhoto { get; init; }
    public bool Blocked { get; init; }
    public bool AntiPassBack { get; init; }
    public string? Document { get; init; }
    public string? Comment { get; init; }
    public string? WhoCreated { get; init; }
    public string? WhoChanged { get; init; }
    public string? ExternalId { get; init; }
    public string? PersonnelNumber { get; init; }

    public Guid DepartmentId { get; init; }
    public DateTime? BeginTime { get; init; }
    public DateTime? ExpiredTime { get; init; }
    public DateTime? CreatedAt { get; init; }
    public DateTime? UpdatedAt { get; init; }

    /// <summary>
    /// Arrays default to empty, so they can be enumerated without null checks unless a caller
    /// assigns null; record equality compares them by reference, not content.
    /// </summary>
    public LevelOutput[] AccessLevels { get; init; } = [];
    public LevelOutput[] InheritedAccessLevels { get; init; } = [];

    public IdentifierOutput[] Identifiers { get; init; } = [];
    public BiometricOutput[] Biometrics { get; init; } = [];
    public PinCodeOutput[] PinCodes { get; init; } = [];
    public VehicleOutput[] Vehicles { get; init; } = [];

    public EntryPropertyOutput[] ExtendedParams { get; init; } = [];

    public DepartmentNoLinksOutput? Department { get; init; }
    public PhotoOutput? Photo { get; init; }
    public ThumbnailOutput? Thumbnail { get; init; }
}
