/*
 * Authenticates each request from an encrypted token header and turns the token into claims. It
 * reads the encryption scheme from configuration, restores the Base64 padding of the header value,
 * decrypts it and parses the JWT inside. It then asks the security service for the permissions of
 * the first role and maps them to Reader and Writer roles. Every return yields a successful
 * ticket; a failure only leaves the claim list empty and is logged.
 */
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using ixraren.boilerplate.common.module;
using ixraren.boilerplate.common.module.hidden;
using ixraren.boilerplate.common.module.models;
using ixraren.lib.bl.module.services;
using ixraren.lib.environmental.module;
using Norvivio.Bl.Security;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace ixraren.interactions.em.module.middleware;

public class AuthHandler: AuthenticationHandler<AuthenticationSchemeOptions>
{
    private readonly ILogger<AuthHandler> _logger;
    private readonly IIxrarenConfiguration _ixrarenConfiguration;
    private readonly IBlSecurityService _blSecurityService;

    public AuthHandler(
        IOptionsMonitor<AuthenticationSchemeOptions> options,
        ILoggerFactory loggerFactory,
        ILogger<AuthHandler> logger,
        IIxrarenConfiguration ixrarenConfiguration,
        IBlSecurityService blSecurityService
    ) : base(options, loggerFactory, UrlEncoder.Default)
    {
        _logger = logger;
        _ixrarenConfiguration = ixrarenConfiguration;
        _blSecurityService = blSecurityService;
    }

    /// <summary>
    /// The claim list starts empty. Each later path either fills it or returns it unchanged inside
    /// a successful ticket.
    /// </summary>
    protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        var cancellationToken = Context.RequestAborted;
        var claims = new List<Claim>(4);
        // In the dev environment, every request gets a fixed user named root with both the Reader
        // and Writer roles, before configuration or headers are read.
        if (IxrarenEnvironment.IsDevEnvironment)
        {
            return AuthenticateResult.Success(CreateTicket(new List<Claim>(3)
            {
                new("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name", "root"),
                new("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", "Reader"),
                new("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", "Writer")
            }));
        }


        var setting = _ixrarenConfiguration["encrypted-data"];
        // Without the encrypted-data setting, the request gets a ticket with no claims.
        if (setting == null)
        {
            return AuthenticateResult.Success(CreateTicket(claims));
        }

        // A setting value of any other type skips token reading and also ends with no claims.
        if (setting.Value is EncryptionScheme encryptionScheme)
        {
            try
            {
                // The header name comes from the scheme's
                // EncryptedMetadataFields.OriginRequestToken, not from a fixed string. A missing
                // or blank header yields no claims.
                var xAuthHeader = Request.Headers[encryptionScheme.EncryptedMetadataFields.OriginRequestToken];
                var cipherString = xAuthHeader.ToString();
                if (!string.IsNullOrWhiteSpace(cipherString))
                {
                    var padString = "";
                    // The loop appends 4 minus the length mod 4 "=" signs. Length 10 gets "==" and
                    // 11 gets "=". Length 12 builds four signs, which the next check drops. Length
                    // 13 gets three signs, which FromBase64String rejects, and the catch below
                    // logs that.
                    for (var i = 0; i < (4 - (cipherString.Length % 4)); i++)
                    {
                        padString += "=";
                    }

                    if (padString.Length != 4)
                    {
                        padString = cipherString + padString;
                    }
                    else
                    {
                        padString = cipherString;
                    }
                    
                    // The configuration decrypts the decoded bytes into the token text.
                    // ReadJwtToken parses that text, and NgpJwtPayload wraps its payload.
                    var tokenString = _ixrarenConfiguration.Decrypt(System.Convert.FromBase64String(padString));
                    var jwtToken = new JwtSecurityTokenHandler().ReadJwtToken(tokenString);
                    var ngpJwtPayload = new NgpJwtPayload(jwtToken.Payload);
                    // Only the first role id is used for the permission lookup, but every role
                    // name still becomes a role claim.
                    var roleId = ngpJwtPayload.RoleIds.FirstOrDefault();
                    if (!string.IsNullOrWhiteSpace(roleId))
                    {
                        // Permissions are asked for that role on this node and access point, and
                        // the request's abort token is passed along.
                        var permissions =
                            await _blSecurityService.GetPermissions(roleId, IxrarenEnvironment.NodeName,
                                IxrarenEnvironment.AccessPoint, cancellationToken);
                        var permissionClaims = GetClaimByPermission(permissions);
                        var roleClaims = ngpJwtPayload.RolesNames
                            .Select(x => new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", x));
                        var loginClaim = new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name", ngpJwtPayload.Login);
                        // Claims are added in this order: role names, login, then roles from
                        // permissions. A role name such as Reader may appear twice, and the
                        // duplicates are kept.
                        claims.AddRange(roleClaims);
                        claims.Add(loginClaim);
                        claims.AddRange(permissionClaims);
                    }
                    else
                    {
                        _logger.LogError("[{service}] Failed to get permissions due to role id not found", nameof(AuthHandler));
                    }
                }
            }
            catch (System.Exception e)
            {
                _logger.LogError(e, "[{service}] Failed to decrypt token", nameof(AuthHandler));
            }
        }

        // Reached after success, after a logged failure, or when the scheme value is not an
        // EncryptionScheme.
        return AuthenticateResult.Success(CreateTicket(claims));
    }

    /// <summary>
    /// The identity takes the scheme name as its authentication type, so it counts as authenticated
    /// even with an empty claim list.
    /// </summary>
    internal AuthenticationTicket CreateTicket(List<Claim> claims)
    {
        return new AuthenticationTicket(
            new ClaimsPrincipal(
                new ClaimsIdentity(claims, Scheme.Name)),
            Scheme.Name);
    }

    /// <summary>
    /// Read gives Reader. Write gives Reader and Writer. Any other value gives no claims.
    /// </summary>
    internal Claim[] GetClaimByPermission(EPluginAccess pluginAccess)
    {
        Claim[] claims;
        switch (pluginAccess)
        {
            case EPluginAccess.PluginAccessRead:
                claims = [new("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", "Reader")];
                break;
            case EPluginAccess.PluginAccessWrite:
                claims = [
                    new("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", "Reader"),
                    new("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", "Writer")
                ];
                break;
            default:
                claims = [];
                break;
        }

        return claims;
    }
}
