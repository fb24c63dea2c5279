namespace ixraren.data.am.module.models;

/// <summary>
/// Request is a subscription id or a date range. Includes and Excludes name change types; null
/// means no type filter.
/// </summary>
public record struct ChangesRequest<T>
{
    public T Request { get; set; }
    public ChangesToken Token { get; set; }
    public string[]? Includes { get; set; }
    public string[]? Excludes { get; set; }
}

/// <summary>
/// A page size of 0 means the repository's default.
/// </summary>
public record struct ChangesToken
{
    public int PageSize { get; set; }
}

public readonly record struct DateRange(DateTime StartedAt, DateTime EndedAt);
