/*
 * Describes a session by identifier, with optional user claims holding a login and role names.
 */
namespace ixraren.boilerplate.common.module;

#region CODE

public interface IGrpcSession
{
    Guid SessionId { get; }
    IGrpcUserClaims? UserClaims { get; }
}

#endregion

#region CODE

public interface IGrpcUserClaims
{
    string Login { get; }
    IReadOnlyCollection<string> Roles { get; }
}

#endregion
