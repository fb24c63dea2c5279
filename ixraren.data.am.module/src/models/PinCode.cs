/*
 * Describes PIN codes: an internal class mapped to the pin_codes table, a public output record
 * with matching fields, and a filter options struct for listing PIN codes.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace ixraren.data.am.module.models;

[Table("pin_codes")]
internal class PinCode
{
    [Column("id")]
    public Guid Id { get; set; }
    [Column("serial_id")]
    public int SerialId { get; set; }
    /// <summary>
    /// Not nullable, unlike Photo.PersonId, so this column always holds a Guid.
    /// </summary>
    [Column("person_id")]
    public Guid PersonId { get; set; }
    [Column("created_at")]
    public DateTime CreatedAt { get; set; }
    [Column("updated_at")]
    public DateTime UpdatedAt { get; set; }

    [Column("name")]
    public string Name { get; set; } = "";
    [Column("code")]
    public string Code { get; set; } = "";

    /// <summary>
    /// Has no setter, so only a constructor of this class could assign Person.
    /// </summary>
    public Person? Person { get; }
}

public record PinCodeOutput
{
    public Guid Id { get; init; }
    public int SerialId { get; init; }
    public string Code { get; init; } = "";
    public string Name { get; init; } = "";
    public Guid PersonId { get; init; }
    public DateTime CreatedAt { get; init; }
    public DateTime UpdatedAt { get; init; }
}

public record struct PinCodeFilterOptions(PageToken Token, Sorting GroupSort, Filter GroupFilter, Guid PersonId);
