/*
 * Maps a timezone table row with its name and four related collections, and defines the outward
 * output shape, where weekly and shift intervals each sit inside their own wrapper record. A flags
 * struct picks which related data the output includes, and its internal constructor sets every
 * flag at once.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ixraren.data.am.module.models;

[Table("timezones")]
internal class Timezone
{
    /* csharp properties */
    /* identity */
    [Column("serial_id")]
    public int SerialId {get; set;}
    [Column("id")]
    public Guid Id {get; set;}
    /* fields */
    [Column("created_at")]
    public DateTime CreatedAt {get; }
    [Column("updated_at")]
    public DateTime UpdatedAt {get; }
    [Column("name")]
    public string Name {get; set;} = "";
    /* relations */
    public ICollection<AccessPoint> AccessPoints { get; set; } = [];
    public ICollection<TimezoneInterval> WeeklySchedule { get; set; } = [];
    public ICollection<TimezoneShiftworkInterval> ShiftSchedule { get; set; } = [];
    public ICollection<TimezoneProperty> ExtendedParams { get; set; } = [];
}

public record TimezoneOutput {
    public int SerialId { get; init; } // identity
    public Guid Id { get; init; } // identity
    public string Name { get; init; } = ""; // fields
    /// <summary>
    /// Defaults to an empty wrapper, so readers get an empty interval array rather than null when
    /// this is not set.
    /// </summary>
    public WeeklyScheduleOutput WeeklySchedule { get; init; } = new(); // reference fields
    public ShiftScheduleOutput ShiftSchedule { get; init; } = new(); // reference fields
    public EntryPropertyOutput[] ExtendedParams { get; init; } = []; // reference fields
    public DateTime CreatedAt { get; init; } // fields
    public DateTime UpdatedAt { get; init; } // fields
}
public record WeeklyScheduleOutput {
    public TimezoneIntervalOutput[] Intervals { get; init; } = [];
}
public record ShiftScheduleOutput {
    public TimezoneShiftworkIntervalOutput[] Intervals { get; init; } = [];
}

/* filter options */
public readonly record struct TimezoneFieldsInclude
{
    public bool IncludeTimezoneIntervals { get; init; }
    public bool IncludeTimezoneShiftworkIntervals { get; init; }
    public bool IncludeExtendedParams { get; init; }

    /// <summary>
    /// Sets all three flags to one value: true includes every related set, false none, matching the
    /// default struct value.
    /// </summary>
    internal TimezoneFieldsInclude(bool includeEverything)
    {
        IncludeTimezoneIntervals = includeEverything;
        IncludeTimezoneShiftworkIntervals = includeEverything;
        IncludeExtendedParams = includeEverything;
    }
}
