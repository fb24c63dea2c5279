/*
 * Immutable read model of an access point with init-only properties, where the string properties
 * start as empty strings rather than null.
 */
using System;

namespace ixraren.data.am.module.models
{
    public record AccessPointOutput
    {
        public Guid Id { get; init; }
        public int SerialId { get; init; }
        public string Name { get; init; } = "";
        public string UnitUid { get; init; } = "";
        public Guid AccessLevelId { get; init; }
        public Guid TimezoneId { get; init; }
        public TimezoneOutput Timezone { get; init; }
        /// <summary>
        /// Starts as an empty array when the object initializer does not assign it.
        /// </summary>
        public EntryPropertyOutput[] ExtendedParams { get; init; } = [];
        public DateTime CreatedAt { get; init; }
        public DateTime UpdatedAt { get; init; }
    }
}
