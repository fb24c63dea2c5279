/*
 * Describes a thumbnail as handed to callers, with optional person and photo links, plus a filter
 * struct bundling paging, sorting and filtering with person and photo identifiers.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ixraren.data.am.module.models;

/* projection maps */
public record ThumbnailOutput {
    public Guid Id { get; init; } // identity
    public int SerialId { get; init; } // fields
    public Guid? PersonId { get; init; } // reference fields
    public Guid? PhotoId { get; init; } // reference fields
    /// <summary>
    /// Defaults to an empty array, so an output built without image data holds no null.
    /// </summary>
    public byte[] Thumbnail { get; init; } = []; // fields
    public DateTime CreatedAt { get; init; } // fields
    public DateTime UpdatedAt { get; init; } // fields
}

/* filter options */
public record struct ThumbnailFilterOptions(
    PageToken Token,
    Sorting GroupSort,
    Filter GroupFilter,
    Guid PersonId,
    Guid PhotoId
);
