/*
 * Describes stored photos: an internal class whose Table and Column attributes tie it to the
 * photos table, a public output record with the same scalar fields, and a filter options struct
 * for listing photos.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace ixraren.data.am.module.models;

[Table("photos")]
internal class Photo
{
    [Column("id")]
    public Guid Id { get; init; }
    [Column("serial_id")]
    public int SerialId { get; init; }
    /// <summary>
    /// PersonId is nullable, so a photo row may carry no person id.
    /// </summary>
    [Column("person_id")]
    public Guid? PersonId { get; init; }
    [Column("created_at")]
    public DateTime CreatedAt { get; set; }
    [Column("updated_at")]
    public DateTime UpdatedAt { get; set; }

    [Column("name")]
    public string Name { get; set; } = "";
    /// <summary>
    /// Name and Blob start as empty values rather than null.
    /// </summary>
    [Column("blob")]
    public byte[] Blob { get; set; } = Array.Empty<byte>();

    public ThumbnailPhoto? Thumbnail { get; set; }
    public Person? Person { get; set; }
}

public record PhotoOutput
{
    public Guid Id { get; init; }
    public int SerialId { get; init; }
    public Guid? PersonId { get; init; }
    public string Name { get; init; } = "";
    public byte[] Blob { get; init; } = Array.Empty<byte>();
    public DateTime CreatedAt { get; init; }
    public DateTime UpdatedAt { get; init; }
}

/// <summary>
/// PersonId here is a plain Guid, unlike the nullable one on Photo.
/// </summary>
public record struct PhotoFilterOptions(PageToken Token, Sorting GroupSort, Filter GroupFilter, Guid PersonId);
