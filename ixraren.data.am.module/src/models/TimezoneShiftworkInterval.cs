/*
 * Maps shiftwork intervals to the timezone_shiftwork_intervals table through data annotations and
 * defines an init-only output record that mirrors the entity's fields, giving extended properties
 * as an EntryPropertyOutput array instead of a collection of entities.
 */
using System.Collections.Generic;
using System;
using ixraren.boilerplate.common;
using System.ComponentModel.DataAnnotations.Schema;

namespace ixraren.data.am.module.models;


[Table("timezone_shiftwork_intervals")]
class TimezoneShiftworkInterval
{
    [Column("serial_id")]
    public int SerialId { get; set; }
    [Column("id")]
    public Guid Id { get; set; }
    [Column("name")]
    public string Name { get; set; } = "";
    [Column("started_at")]
    public DateTimeOffset StartedAt { get; set; }
    [Column("ended_at")]
    public DateTimeOffset EndedAt { get; set; }
    [Column("period")]
    public Int32 Period { get; set; }
    [Column("timezone_id")]
    public Guid? TimezoneId { get; set; }
    [Column("created_at")]
    public DateTime CreatedAt { get; set; }
    [Column("updated_at")]
    public DateTime UpdatedAt { get; set; }
    /// <summary>
    /// default! only suppresses the nullable warning; since TimezoneId is nullable, this navigation
    /// can stay null.
    /// </summary>
    public Timezone Timezone { get; set; } = default!;
    public ICollection<TimezoneShiftworkIntervalProperty> ExtendedParams { get; set; } = new List<TimezoneShiftworkIntervalProperty>();

}

public record TimezoneShiftworkIntervalOutput
{
    public int SerialId { get; init; }
    public Guid Id { get; init; }
    public string Name { get; init; } = "";
    public DateTimeOffset StartedAt { get; init; }
    public DateTimeOffset EndedAt { get; init; }
    public Int32 Period { get; init; }
    public Guid? TimezoneId { get; init; }
    public EntryPropertyOutput[] ExtendedParams { get; init; } = Array.Empty<EntryPropertyOutput>();
    public DateTime CreatedAt { get; init; }
    public DateTime UpdatedAt { get; init; }
}
