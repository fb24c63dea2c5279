namespace ixraren.data.am.module.models;

/// <summary>
/// Columns to order by; with a null list only SerialId orders, where the model has one.
/// </summary>
public record struct Sorting
{
    public SortingConstraint[]? SortingConstraint { get; set; }
}

/// <summary>
/// Id names the property of the model to order by.
/// </summary>
public record SortingConstraint
{
    public string Id { get; set; } = "";
    public SortingDirection SortingDirection { get; set; }
}

/// <summary>
/// Column conditions; a null list leaves the query unfiltered.
/// </summary>
public record struct Filter
{
    public FilterConstraint[]? FilterConstraint { get; set; }
}

public record FilterConstraint
{
    public GroupStringConstraint? StringGroup { get; set; }
    public GroupNumericConstraint? NumericGroup { get; set; }
}
