/*
 * Paging, sorting and filtering options for listing the vehicles of one person.
 */
namespace ixraren.data.am.module.models;

public record struct VehicleFilterOptions(PageToken Token, Sorting GroupSort, Filter GroupFilter, Guid PersonId);
