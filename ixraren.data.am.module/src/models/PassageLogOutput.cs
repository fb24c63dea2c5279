/*
 * Defines how a passage record is stored, what callers get back and the criteria for querying
 * passages. The internal entity maps to the passage_logs table through column attributes. The
 * public output record carries the same values except CreatedAt and the related objects.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace ixraren.data.am.module.models;

[Table("passage_logs")]
internal class PassageLog
{
    [Column("serial_id")] public int SerialId { get; set; }
    [Column("id")] public Guid Id { get; set; }
    [Column("person_id")] public Guid PersonId { get; set; }
    /// <summary>
    /// Both region ids are nullable and point to separate Region links, one for the region entered
    /// and one for the region left.
    /// </summary>
    [Column("region_pass_in_id")] public Guid? RegionPassInId { get; set; }
    [Column("region_pass_out_id")] public Guid? RegionPassOutId { get; set; }
    [Column("access_point_id")] public string? AccessPointId { get; set; }
    [Column("passage_time")] public DateTime PassageTime { get; set; }
    [Column("created_at")] public DateTime CreatedAt { get; set; }
    
    /// <summary>
    /// These nullable navigation objects hold the person and the two regions named by the id
    /// columns above.
    /// </summary>
    public Person? Person { get; set; }
    public Region? RegionPassIn { get; set; }
    public Region? RegionPassOut { get; set; }
}

public record PassageLogOutput
{
    public int SerialId { get; init; }
    public Guid Id { get; init; }
    public Guid PersonId { get; init; }
    public Guid? RegionPassInId { get; init; }
    public Guid? RegionPassOutId { get; init; }
    public string? AccessPointId { get; init; }
    public DateTime PassageTime { get; init; }
}

/// <summary>
/// Paging, sorting and group filtering are always passed as values, while each nullable criterion
/// is optional.
/// </summary>
public record struct PassageLogFilterOptions(
    PageToken Token,
    Sorting GroupSort,
    Filter GroupFilter,
    DateTime? FromDate,
    DateTime? ToDate,
    Guid? PersonId,
    Guid? RegionId,
    string? AccessPointId);
