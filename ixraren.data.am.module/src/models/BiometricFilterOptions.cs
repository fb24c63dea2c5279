/*
 * Gathers includes, paging token, group sort and filter, and a person id into one value.
 */
namespace ixraren.data.am.module.models;
public record struct BiometricFilterOptions(BiometricFieldsInclude Includes, PageToken Token, Sorting GroupSort, Filter GroupFilter, Guid PersonId);
