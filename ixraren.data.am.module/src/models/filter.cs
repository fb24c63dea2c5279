/*
 * Models for list queries: string and numeric constraints grouped into And and Or sets, a generic
 * filter paired with its page token, and paging defaults.
 */
namespace ixraren.data.am.module.models;

public readonly record struct NumericConstraints(string Id, int Value, NumericComparator Comparator);

public readonly record struct StringConstraints(string Id, string Value, StringComparator Comparator);

public record GroupStringConstraint(
    IReadOnlyCollection<StringConstraints> And,
    IReadOnlyCollection<StringConstraints> Or
);

public record GroupNumericConstraint(
    IReadOnlyCollection<NumericConstraints> And,
    IReadOnlyCollection<NumericConstraints> Or
);

public readonly record struct ListFilter<TFilter>(PageToken Token, TFilter Filter);

/// <summary>
/// Of reads Token through dynamic binding, so a null filter, or a filter type without a Token
/// property convertible to PageToken, fails only at run time.
/// </summary>
public static class ListFilter
{
    /// <summary>
    /// Every filter options type carries its page in Token, which is read at run time.
    /// </summary>
    public static ListFilter<TFilter> Of<TFilter>(TFilter filter) => new((PageToken)((dynamic)filter!).Token, filter);
}

/// <summary>
/// A default PageToken, such as an unset field, has PageSize 0, not 50.
/// </summary>
public readonly record struct PageToken(int PageOffset = 0, int PageSize = 50);
