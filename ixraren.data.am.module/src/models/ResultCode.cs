namespace ixraren.data.am.module.models;

/// <summary>
/// Outcome code returned with repository results.
/// </summary>
public enum ResultCode
{
    Success,
    NotFound,
    Duplicate,
    InternalError,

    // The names the interactions layer reads for the same outcomes.
    Ok = Success,
    OK = Success,
    Conflict = Duplicate,
    Conflicted = Duplicate,
    AlreadyExists = Duplicate,
    Duplicated = Duplicate,
    Constraint = Duplicate
}
