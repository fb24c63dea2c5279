/*
 * Maps the people_access_levels table, pairing a person id with an access level id plus nullable
 * Person and AccessLevel references, and defines public records that carry such id pairs out.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace ixraren.data.am.module.models;

public record PersonIdentifierOutput
{
    public Guid PersonId { get; init; }
    public Guid IdentifierId { get; init; }
}

[Table("people_access_levels")]
internal class PersonLevel
{
    [Column("person_id")]
    public Guid PersonId { get; set; }
    public Person? Person { get; set; }
    [Column("access_level_id")]
    public Guid AccessLevelId { get; set; }
    public AccessLevel? AccessLevel { get; set; }
}

public record PersonLevelOutput
{
    public PersonLevelOutput() { }

    /// <summary>
    /// Sets both ids at once by tuple assignment; the empty constructor keeps initializer syntax
    /// usable.
    /// </summary>
    public PersonLevelOutput(Guid personId, Guid accessLevelId) =>
        (PersonId, AccessLevelId) = (personId, accessLevelId);

    public Guid PersonId { get; init; }
    public Guid AccessLevelId { get; init; }
}
