using System.ComponentModel.DataAnnotations.Schema;

namespace ixraren.data.am.module.models;

/// <summary>
/// Уровни доступа идентификатора
/// </summary>
[Table("identifiers_access_levels")]
internal class IdentifierLevel
{
    /// <summary>
    /// ID Идентификатора
    /// </summary>
    [Column("identifier_id")]
    public Guid IdentifierId { get; set; }
    
    /// <summary>
    /// Идентификатор
    /// </summary>
    public Identifier Identifier { get; set; }
    
    /// <summary>
    /// ID Уровня доступа
    /// </summary>
    [Column("access_level_id")]
    public Guid AccessLevelId { get; set; }
    
    /// <summary>
    /// Уровень доступа
    /// </summary>
    public AccessLevel AccessLevel { get; set; }
}
