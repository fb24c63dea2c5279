/*
 * Maps timezone intervals and two property-schema types to database tables and columns through
 * data annotations, and defines the records that carry interval output and query options. Both
 * TimezoneInterval and TimezoneIntervalPropertySchema hold collections of
 * TimezoneIntervalProperty, so the same property rows can be reached from either side.
 */
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using System;
using ixraren.boilerplate.common;
using System.ComponentModel.DataAnnotations.Schema;

namespace ixraren.data.am.module.models;

/// <summary>
/// Positional readonly record struct, so its four values are fixed at construction and two
/// instances are equal when every member is equal.
/// </summary>
public readonly record struct TimezoneFilterOptions(TimezoneFieldsInclude Includes, PageToken Token, Sorting GroupSort, Filter GroupFilter);

[Table("timezone_intervals")]
class TimezoneInterval {
    [Column("id")]
    public Guid Id { get; set; }
    [Column("serial_id")]
    public int SerialId { get; set; }
    [Column("started_at")]
    public TimeSpan StartedAt { get; set; }
    [Column("ended_at")]
    public TimeSpan EndedAt { get; set; }
    [Column("daily_mask")]
    public int DailyMask { get; set; }
    [Column("timezone_id")]
    public Guid? TimezoneId { get; set; }
    [Column("name")]
    public string Name { get; set; } = "";
    [Column("created_at")]
    public DateTime CreatedAt { get; set; }
    [Column("updated_at")]
    public DateTime UpdatedAt { get; set; }
    /// <summary>
    /// default! only silences the nullable warning; the reference stays null until it is set or
    /// loaded.
    /// </summary>
    public Timezone Timezone { get; set; } = default!;
    public ICollection<TimezoneIntervalProperty> ExtendedParams { get; set; } = new List<TimezoneIntervalProperty>();
}

public record TimezoneIntervalOutput
{
    public Guid Id { get; init; }
    public int SerialId { get; init; }
    public string Name { get; init; } = "";
    public TimeSpan StartedAt { get; init; }
    public TimeSpan EndedAt { get; init; }
    public int DailyMask { get; init; }
    public Guid? TimezoneId { get; init; }
    /// <summary>
    /// Defaults to the shared empty array, so the property is never null when left unset.
    /// </summary>
    public EntryPropertyOutput[] ExtendedParams { get; init; } = Array.Empty<EntryPropertyOutput>();
    public DateTime CreatedAt { get; init; }
    public DateTime UpdatedAt { get; init; }
}

[Table("timezone_interval_property_schemas")]
class TimezoneIntervalPropertySchema : PropertySchema
{
    public ICollection<TimezoneIntervalProperty> ExtendedParams { get; set; } = new List<TimezoneIntervalProperty>();
}

[Table("timezone_property_schemas")]
class TimezonePropertySchema : PropertySchema
{
    public ICollection<TimezoneProperty> ExtendedParams { get; set; } = new List<TimezoneProperty>();
}

/// <summary>
/// Unlike TimezoneFilterOptions this struct is not readonly, so its fields can be reassigned; it
/// adds a single TimezoneId to paging, sort and filter.
/// </summary>
public record struct TimezoneIntervalFilterOptions(PageToken Token, Sorting GroupSort, Filter GroupFilter, Guid TimezoneId);
