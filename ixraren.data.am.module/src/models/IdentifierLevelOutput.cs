namespace ixraren.data.am.module.models;

/// <summary>
/// Уровни доступа идентификатора
/// </summary>
public record IdentifierLevelOutput
    {
        public IdentifierLevelOutput() { }

        [System.Diagnostics.CodeAnalysis.SetsRequiredMembers]
        public IdentifierLevelOutput(Guid identifierId, Guid accessLevelId) =>
            (IdentifierId, AccessLevelId) = (identifierId, accessLevelId);

        /// <summary>
        /// Id идентификатора
        /// </summary>
        public required Guid IdentifierId { get; init; }

        /// <summary>
        /// Id уровня доступа
        /// </summary>
        public required Guid AccessLevelId { get; init; }
    }
