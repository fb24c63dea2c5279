/*
 * Record structs that carry the options for a person query: which related fields to load, plus
 * paging, sorting, a general filter, and department, access level, identifier and vehicle filters.
 * As record structs they compare by value, and a default instance has every include flag false and
 * every filter array null.
 */
using ixraren.data.am.module;

namespace ixraren.data.am.module.models;


///<summary>
///> Person entities' fields to fetch
///</summary>
public record struct PersonFieldsInclude {
    /// <summary>
    /// Sets all twelve include flags to the one value, so true asks for every related field. Only
    /// code in this assembly can call it, so outside code starts from default, where every flag is
    /// false.
    /// </summary>
    internal PersonFieldsInclude(bool includeEverything) {
        IncludeLevels = includeEverything;
        IncludeAccessPoints = includeEverything;
        IncludePinCodes = includeEverything;
        IncludeTimezones = includeEverything;
        IncludeTimezoneIntervals = includeEverything;
        IncludeIdentifiers = includeEverything;
        IncludePhoto = includeEverything;
        IncludeThumbnail = includeEverything;
        IncludeBiometrics = includeEverything;
        IncludeVehicles = includeEverything;
        IncludeDepartment = includeEverything;
        IncludeExtendedParams = includeEverything;
    }
    public bool IncludeLevels { get; set; }
    public bool IncludeAccessPoints { get; set; }
    public bool IncludePinCodes { get; set; }
    public bool IncludeTimezones { get; set; }
    public bool IncludeTimezoneIntervals { get; set; }
    public bool IncludeIdentifiers { get; set; }
    public bool IncludePhoto { get; set; }
    public bool IncludeThumbnail { get; set; }
    public bool IncludeBiometrics { get; set; }
    public bool IncludeVehicles { get; set; }
    public bool IncludeDepartment { get; set; }
    public bool IncludeExtendedParams { get; set; }
}
/// <summary>
/// The three filter arrays are references, so copies of this struct share the same arrays, and
/// record equality compares those arrays by reference, not by their contents.
/// </summary>
public record struct PersonFilterOptions(
    PersonFieldsInclude Includes,
    PageToken Token,
    Sorting GroupSort,
    Filter GroupFilter,
    PersonDepartmentFilter DepartmentFilter,
    PersonLevelFilter[] AccessLevelFilter,
    PersonIdentifierFilter[] IdentifierFilter,
    PersonVehicleFilter[] VehicleFilter
);
public record struct PersonDepartmentFilter(Guid DepartmentId, string? Name);
public record struct PersonLevelFilter(Guid Id, string? Name, string? UnitUid);
public record struct PersonIdentifierFilter(Guid Id, string? Identifier);
public record struct PersonVehicleFilter(Guid Id, string? Plate);
