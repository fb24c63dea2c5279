namespace ixraren.data.am.module.models;

/// <summary>
/// Outcome code returned with repository results.
/// </summary>
public enum ResultCode
{
    Success,
    NotFound,
    Duplicate,
    InternalError
}
