/*
 * Plain data shapes: a stored entry property with audit fields, a binding filter carrying its
 * page, and a page-size cap.
 */
namespace ixraren.data.am.module.models;

public record EntryPropertyOutput
{
    public Guid EntryId { get; set; }

    public Guid PropertySchemaId { get; init; }

    public string PropertyId { get; init; } = "";

    /// <summary>
    /// Unset values hold the text "{}" rather than an empty string.
    /// </summary>
    public string Value { get; set; } = "{}";

    public bool Readonly { get; init; }

    public bool Internal { get; init; }

    public string Whois { get; init; } = "";

    public DateTime CreatedAt { get; init; }

    public DateTime UpdatedAt { get; init; }
}

public record PropertyBindingFilterOutput
{
    public Guid EntryId { get; init; }

    public PageToken Token { get; init; }
}

public class QueryOptions
{
    /// <summary>
    /// MAX_PAGE_SIZE equals PageToken's default PageSize of 50.
    /// </summary>
    public const int MAX_PAGE_SIZE = 50;

    public int MaxPageSize { get; init; } = MAX_PAGE_SIZE;
}
