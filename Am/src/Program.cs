/*
 * Builds and runs the host. It loads JSON settings and starts a configuration task. It then
 * registers telemetry in dev, gRPC with interceptors and JSON transcoding, authentication, role
 * policies, CORS, controllers and health checks, and maps the endpoints. The web app and the
 * configuration task then run side by side under one cancellation token, and the process ends as
 * soon as either finishes.
 */
using ixraren.boilerplate.common.module;
using ixraren.interactions.am.module;
using ixraren.interactions.am.module.interceptors;
using ixraren.interactions.am.module.middleware;
using ixraren.interactions.am.reports.module.services;
using ixraren.lib.bl.module;
using ixraren.lib.environmental.module;
using ixraren.libs.localization.module;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Diagnostics.HealthChecks;
using OpenTelemetry.Logs;
using OpenTelemetry.Resources;
using OpenTelemetry.Trace;

internal class Program
{
    private static async Task<int> Main(string[] args)
    {
        using var cts = new CancellationTokenSource();

        var builder = WebApplication.CreateBuilder();
    
        // Chooses which settings files are added after the base one. In dev, a file such as
        // am.settings.dev.local.json matches the pattern, and later JSON sources override keys
        // from earlier ones.
        var envName = IxrarenEnvironment.IsDevEnvironment ? "dev" : "prod";
        builder.Configuration.AddJsonFile(Path.Combine(AppContext.BaseDirectory, $"am.settings.json"));
        foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, $"am.settings.{envName}*.json"))
            builder.Configuration.AddJsonFile(file);
        
        // The awaited call yields a further task that keeps running on the shared token and is
        // raced against the web app at the end.
        var amInitTask = await builder.InitConfig("ixraren.app.am", "am_migro", "pg", cts.Token);

        if (IxrarenEnvironment.IsDevEnvironment)
        {
            builder.Services
                .AddOpenTelemetry()
                .ConfigureResource(resource => resource.AddService(builder.Environment.ApplicationName))
                .WithLogging(l=>l.AddConsoleExporter())
                .WithTracing(tracing => tracing
                    .AddAspNetCoreInstrumentation()
                    .AddConsoleExporter());
        }

        builder.Services.AddGrpcReflection();

        builder.Services.AddIxrarenBoilerPlate(builder.Configuration);

        builder.Services.AddIxrarenLocalization(builder.Configuration);

        builder.Services.AddAmReportServices(builder.Configuration);

        builder.Services.AddInteractions(builder.Configuration);

        builder.Services.ConfigureBlClientServices(builder.Configuration);

        builder.Services.AddGrpc(x =>
        {
            x.EnableDetailedErrors = IxrarenEnvironment.IsDevEnvironment;
            // Interceptors run in the order they are added, so ScopedInterceptor wraps
            // GrpcTracingInterceptor on each call.
            x.Interceptors.Add<ScopedInterceptor>();
            x.Interceptors.Add<GrpcTracingInterceptor>();
        }).AddJsonTranscoding();

        builder.Services
            .AddAuthentication()
            .AddScheme<AuthenticationSchemeOptions, AuthHandler>("DefaultSheme", opts => { });

        builder.Services.AddAuthorization(opts =>
        {
            // RequireClaim passes when the role claim matches any listed value, so a Writer meets
            // both Read and Write while a Reader meets only Read.
            opts.AddPolicy("Read", p =>
                p.RequireClaim(
                    "http://schemas.microsoft.com/ws/2008/06/identity/claims/role", 
                    "Reader", "Writer"));
            opts.AddPolicy("Write", p =>
                p.RequireClaim(
                    "http://schemas.microsoft.com/ws/2008/06/identity/claims/role", 
                    "Writer"));
        });

        builder.Services.AddCors();

        builder.Services.AddControllers();

        // The check always reports healthy, so the health service answers serving whenever the
        // process responds.
        builder.Services.AddGrpcHealthChecks().AddCheck("Sample", () => HealthCheckResult.Healthy());

        var app = builder.Build();

        app.MapIxrarenServices();

        app.MapGrpcHealthChecksService();
        app.MapGrpcReflectionService();
        app.UseRouting();
        // Between routing and the endpoints, so the matched endpoints answer with CORS headers.
        app.UseCors(b =>
        {
            b.AllowAnyHeader();
            b.AllowAnyMethod();
            b.AllowAnyOrigin();
        });
        app.UseAuthorization();
        app.UseEndpoints(opts => { opts.MapControllers(); });

        app.AddAmReports();
        app.UseSwagger();

        app.MapControllers();

        var tasks = new List<Task>(2)
        {
            app.RunAsync(cts.Token),
            amInitTask
        };
        
        // WhenAny yields whichever of the app or the configuration task ends first, and the second
        // await rethrows that task's exception if it faulted. Cancelling afterwards signals the
        // other task through the shared token, and Main returns without waiting for it.
        await await Task.WhenAny(tasks);
        cts.Cancel();

        return 0;
    }
}
