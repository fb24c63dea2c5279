/*
 * Filter for listing property schemes by one entry type and a page token.
 */
namespace ixraren.data.am.module.models;

public record struct PropertySchemeFilterOptions(PropertyEntryTypes EntryType, PageToken Token);
