using System.ComponentModel.DataAnnotations.Schema;

namespace ixraren.data.am.module.models;

/// <summary>
/// Entity for the regions table; regions form a tree through ParentId, and a null ParentId marks a
/// top-level region.
/// </summary>
[Table("regions")]
internal class Region
{
    [Column("id")] public Guid Id { get; set; }
    [Column("serial_id")] public int SerialId { get; set; }
    [Column("name")] public string Name { get; set; } = "";
    [Column("description")] public string? Description { get; set; }
    [Column("parent_id")] public Guid? ParentId { get; set; }
    [Column("created_at")] public DateTime CreatedAt { get; set; }
    [Column("updated_at")] public DateTime UpdatedAt { get; set; }
}

public record RegionOutput
{
    public Guid Id { get; init; }
    public int SerialId { get; init; }
    public string Name { get; init; } = "";
    public string? Description { get; init; }
    public Guid? ParentId { get; init; }
    public DateTime CreatedAt { get; init; }
    public DateTime UpdatedAt { get; init; }

    public RegionOutput()
    {
    }

    /// <summary>
    /// Arguments follow the order of the region descriptor; a null creation time leaves it unset.
    /// </summary>
    public RegionOutput(Guid id, int serialId, string name, string? description, Guid? parentId, DateTime? createdAt, DateTime updatedAt)
    {
        Id = id;
        SerialId = serialId;
        Name = name;
        Description = description;
        ParentId = parentId;
        CreatedAt = createdAt ?? default;
        UpdatedAt = updatedAt;
    }
}

/// <summary>
/// Regions have no related tables to include; the flag is kept for the shape shared with the other
/// filter options.
/// </summary>
public readonly record struct RegionFieldsInclude
{
    public RegionFieldsInclude(bool includeEverything)
    {
    }
}
