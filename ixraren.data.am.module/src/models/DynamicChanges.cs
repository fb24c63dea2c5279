using System.ComponentModel.DataAnnotations.Schema;

namespace ixraren.data.am.module.models;

/// <summary>
/// Stored record of one change, holding before and after states as JSON.
/// </summary>
[Table("dynamic_changes")]
class DynamicChanges
{
    #region Properties

    [Column("id")]
    public Guid Id { get; set; }

    /// <summary>
    /// Stored as jsonb, so the text must be valid JSON when saved; null on the side a create or a
    /// delete does not have.
    /// </summary>
    [Column("old_one", TypeName = "jsonb")]
    public string? OldOne { get; set; }

    [Column("new_one", TypeName = "jsonb")]
    public string? NewOne { get; set; }

    [Column("created_at")]
    public DateTime CreatedAt { get; set; }

    [Column("change_type")]
    public string ChangeType { get; set; } = "";

    /// <summary>
    /// Groups changes made by the same transaction.
    /// </summary>
    [Column("tr_hash")]
    public string TransactionHash { get; set; } = "";

    #endregion
}
