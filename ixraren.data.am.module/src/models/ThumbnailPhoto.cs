/*
 * Maps a thumbnail image row to the thumbnails table by column attributes, linked through nullable
 * ids to a person and a photo.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace ixraren.data.am.module.models;

[Table("thumbnails")]
internal class ThumbnailPhoto
{
    [Column("id")]
    public Guid Id { get; init; }
    [Column("serial_id")]
    public int SerialId { get; init; }
    [Column("person_id")]
    public Guid? PersonId { get; set; }
    [Column("photo_id")]
    public Guid? PhotoId { get; set; }
    [Column("created_at")]
    public DateTime CreatedAt { get; set; }
    [Column("updated_at")]
    public DateTime UpdatedAt { get; set; }
    /// <summary>
    /// The null! initialiser only silences nullable warnings; the property holds null at runtime
    /// until it is assigned.
    /// </summary>
    public Person Person { get; set; } = null!;
    public Photo Photo { get; set; } = null!;
    [Column("thumbnail")]
    public byte[] Thumbnail { get; set; } = [];
}
