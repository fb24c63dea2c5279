namespace ixraren.data.am.module.models;

/// <summary>
/// Уровни доступа идентификатора
/// </summary>
public record IdentifierLevelOutput
    {
        /// <summary>
        /// Id идентификатора
        /// </summary>
        public required Guid IdentifierId { get; init; }

        /// <summary>
        /// Id уровня доступа
        /// </summary>
        public required Guid AccessLevelId { get; init; }
    }
