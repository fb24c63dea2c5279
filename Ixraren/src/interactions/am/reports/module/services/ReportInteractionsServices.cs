/*
 * Sets up the report module in two stages. AddAmReportServices runs on the service collection
 * before the app is built and registers Swagger plus the interactor. AddAmReports runs on the
 * built application and maps the HTTP groups and gRPC services. Those endpoints depend on the
 * interactor, so both stages must run.
 */
using ixraren.data.am.module.reports;
using ixraren.interactions.am.reports.module.interactors;
using ixraren.interactions.am.reports.module.web_handlers.reports;

using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.OpenApi.Models;

namespace ixraren.interactions.am.reports.module.services;

public static class ReportInteractionsServices
{
    /// <summary>
    /// Maps the presence, passage, region and audit HTTP groups plus three gRPC services. This requires
    /// AddAmReportServices, and gRPC services to be registered, before the app is built.
    /// </summary>
    public static WebApplication AddAmReports(
        this WebApplication application)
    {
        application.AddPresenceReports();
        application.AddPassageReports();
        application.AddRegionReports();
        application.AddAuditReports();

        // The gRPC types are found through the relative grpc_handlers namespace, under this
        // module's namespace.
        application.MapGrpcService<grpc_handlers.PresenceReportService>();
        application.MapGrpcService<grpc_handlers.DepartmentPassagesReportService>();
        application.MapGrpcService<grpc_handlers.AreaReportService>();

        return application;
    }


    public static IServiceCollection AddAmReportServices(
        this IServiceCollection services,
        IConfiguration configuration)
    {
        services.AddEndpointsApiExplorer();
        // The document name "v1" is the key that Swagger UI and the generated JSON use to find
        // this API description.
        services.AddSwaggerGen(options =>
        {
            options.SwaggerDoc("v1", new OpenApiInfo
            {
                Version = "v1",
                Title = "Report subsystem",
                Description = ""
            });
        });

        // A scoped registration creates one interactor per request scope, and endpoint handlers
        // receive it as an injected parameter.
        services.AddScoped<AmReportInteractor>();

        return services;
    }
}
