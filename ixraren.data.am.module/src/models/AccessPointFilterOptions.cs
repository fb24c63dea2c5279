/*
 * Carries a page token, a sort and a filter together as one value-type record.
 */
namespace ixraren.data.am.module.models
{
    public record struct AccessPointFilterOptions(PageToken Token, Sorting GroupSort, Filter GroupFilter);

}
