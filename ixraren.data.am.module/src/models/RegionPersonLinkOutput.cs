/*
 * Describes a stored link between a person and a region, and the public record that returns it.
 * The internal entity maps to region_person_links through column attributes. The output record
 * copies its columns and exposes the person and region as output records, not entities.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace ixraren.data.am.module.models;

[Table("region_person_links")]
internal class RegionPersonLink
{
    [Column("id")] public Guid Id { get; set; }
    [Column("person_id")] public Guid PersonId { get; set; }
    [Column("region_id")] public Guid RegionId { get; set; }
    /// <summary>
    /// The null! initializer only silences the compiler's nullable warning until the value is
    /// assigned.
    /// </summary>
    [Column("access_point_id")] public string AccessPointId { get; set; } = null!;
    [Column("passage_time")] public DateTime PassageTime { get; set; }
    [Column("created_at")] public DateTime CreatedAt { get; set; }
    [Column("updated_at")] public DateTime UpdatedAt { get; set; }
    
    public Person? Person { get; set; }
    public Region? Region { get; set; }
}

public record RegionPersonLinkOutput
{
    public Guid Id { get; init; }
    public Guid PersonId { get; init; }
    public Guid RegionId { get; init; }
    public string AccessPointId { get; init; } = null!;
    public DateTime PassageTime { get; init; }
    public DateTime CreatedAt { get; init; }
    public DateTime UpdatedAt { get; init; }
    
    public PersonOutput? Person { get; init; }
    public RegionOutput? Region { get; init; }
}
