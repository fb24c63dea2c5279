/*
 * Builds and runs a gRPC host that also answers JSON-transcoded HTTP calls. Its configuration
 * comes from a set of layered JSON files, and custom authentication feeds two role-claim policies.
 * The task returned by InitConfig runs alongside the host, and both share one cancellation token.
 * Whichever of the two finishes first ends the program, and the other is then cancelled.
 */
using System.Collections.Generic;
using System.IO;
using ixraren.lib.environmental.module;
using static ixraren.lib.environmental.module.InitExtensions;
using Grpc.AspNetCore.Server;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Diagnostics.HealthChecks;
using OpenTelemetry.Logs;
using OpenTelemetry.Metrics;
using OpenTelemetry.Resources;
using OpenTelemetry.Trace;
using ixraren.boilerplate.common.module;
using ixraren.libs.localization.module;
using ixraren.lib.bl.module;
using ixraren.interactions.em.module;
using ixraren.interactions.em.module.interceptors;
using ixraren.interactions.em.module.middleware;
using ixraren.interactions.em.module.handlers;
using ixraren.interactions.em.plugin.module.handlers;

// One source is shared by InitConfig and RunAsync, so cancelling it after either one finishes also
// stops the other.
var cts = new CancellationTokenSource();
try
{
    var builder = WebApplication.CreateBuilder();
    // The returned task is not awaited here; it is raced against the host further down.
    var task = await builder.InitConfig("ixraren.app.em", "em_migro", "sqlite", cts.Token);

    var appEnv = IxrarenEnvironment.IsDevEnvironment ? "dev" : "prod";
    // Sources added later override matching keys. With appEnv "dev", a key in em.settings.dev.json
    // overrides the same key in em.settings.json.
    builder.Configuration.AddJsonFile(Path.Combine(AppContext.BaseDirectory, "em.settings.json"));
    foreach (var path in Directory.GetFiles(AppContext.BaseDirectory, $"em.settings.{appEnv}*.json"))
    {
        builder.Configuration.AddJsonFile(path);
    }

    // Console tracing and log export are wired up only in the dev environment.
    if (IxrarenEnvironment.IsDevEnvironment)
    {
        builder.Services.AddOpenTelemetry()
            .ConfigureResource(resource => resource.AddService(builder.Environment.ApplicationName))
            .WithLogging(l => l.AddConsoleExporter())
            .WithTracing(tracing => tracing.AddAspNetCoreInstrumentation().AddConsoleExporter());
    }

    builder.Services.AddGrpcReflection();
    builder.Services.AddIxrarenBoilerPlate(builder.Configuration);
    builder.Services.AddIxrarenLocalization(builder.Configuration);
    builder.Services.ConfigureBlClientServices(builder.Configuration);

    builder.Services.
        AddGrpc(x =>
        {
            // Exception details are sent to gRPC clients only in dev.
            x.EnableDetailedErrors = IxrarenEnvironment.IsDevEnvironment;
            x.Interceptors.Add<ScopedInterceptor>();
        }).AddJsonTranscoding();

    builder.Services.AddAuthentication().AddScheme<AuthenticationSchemeOptions, AuthHandler>("DefaultSheme", opts =>
        {
        });
    builder.Services.AddAuthorization(opts =>
    {
        // RequireClaim passes when any one of the listed values matches, so a Writer satisfies
        // both policies.
        opts.AddPolicy("Read", policy => policy.RequireClaim(
            "http://schemas.microsoft.com/ws/2008/06/identity/claims/role",
            "Reader",
            "Writer"));
        opts.AddPolicy("Write", policy => policy.RequireClaim(
            "http://schemas.microsoft.com/ws/2008/06/identity/claims/role",
            "Writer"));
    });

    builder.Services.AddInteractions(builder.Configuration);

    builder.Services.AddCors();

    builder.Services.AddGrpcHealthChecks()
        .AddCheck("Sample", () => HealthCheckResult.Healthy());

    var app = builder.Build();

    // Mapped before the stand-in plug-in handlers, which bind no method: the first service mapped
    // while no method is known adds the one catch-all for unknown services.
    app.MapGrpcService<EmServerInfoManagementService>();
    app.MapGrpcService<LicenseService>();
    app.MapGrpcService<PluginService>();
    app.MapGrpcService<DiscoveryService>();
    app.MapGrpcService<EventManagerConfigurationService>();
    app.MapGrpcService<TemplatesHandler>();
    app.MapGrpcHealthChecksService();
    app.MapGrpcReflectionService();
    app.UseAuthorization();

    List<Task> coreTasks = [
        app.RunAsync(cts.Token),
        task,
    ];

    // WhenAny yields the first task to finish. The second await unwraps it, so a fault in that
    // task is rethrown here.
    await await Task.WhenAny(coreTasks);

    cts.Cancel();
    return 0;
}
finally
{
    // The token source is disposed even when an exception leaves the try block.
    cts?.Dispose();
}
