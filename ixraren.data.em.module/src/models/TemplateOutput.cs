/*
 * Read-only views of a template: the full output, a short list item, and the filter inputs that
 * ITemplatesRepository takes.
 */
namespace ixraren.data.em.module.models;

public readonly record struct TemplateOutput(Guid Id, int SerialId, string Name, string Data
    , string Login
    , DateTime CreatedAt
    , DateTime UpdatedAt);

public readonly record struct TemplateListItemOutput (Guid Id, int SerialId, string Name);

/// <summary>
/// Combines a PageToken with a TemplateFilter; StreamData and ListItems take it.
/// </summary>
public readonly record struct TemplateFilterOptions(PageToken Token, TemplateFilter Filter);

public readonly record struct TemplateFilter(string Id = "", string Name = "", int SerialId = 0);
