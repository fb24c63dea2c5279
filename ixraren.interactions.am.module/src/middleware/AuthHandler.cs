using ixraren.boilerplate.common.module;
using ixraren.lib.bl.module.services;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace ixraren.interactions.am.module.middleware;

/// <summary>
/// The AM authentication scheme: the same rules as the EM handler (ixraren.interactions.em.module's AuthHandler.cs, built into AM
/// as well), so development mode, the encrypted JWT header and the plugin permissions apply alike.
/// </summary>
public class AuthHandler(
    IOptionsMonitor<AuthenticationSchemeOptions> options,
    ILoggerFactory loggerFactory,
    ILogger<em.module.middleware.AuthHandler> logger,
    IIxrarenConfiguration ixrarenConfiguration,
    IBlSecurityService blSecurityService
) : em.module.middleware.AuthHandler(options, loggerFactory, logger, ixrarenConfiguration, blSecurityService);
