/*
 * Registers the gRPC endpoints on a built web application through one extension method, which
 * Program calls right after building the app. Each listed handler type is mapped in turn, and the
 * same application is returned so calls can chain. The alias fixes ConfigurationManager to the
 * plug-in handlers' type, because Microsoft.Extensions.Configuration is also imported and has a
 * class of that name.
 */
using ixraren.interactions.am.module.handlers.grpc;
using ixraren.interactions.am.reports.module.services;
using ixraren.interactions.plugin.module.handlers;
using ConfigurationManager = ixraren.interactions.plugin.module.handlers.ConfigurationManager;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;

internal static class InitExtensions
{
    /// <summary>
    /// Mapping follows the order listed here. Each call adds endpoints whose service instances come
    /// from dependency injection when a call arrives, so every type here needs its dependencies
    /// registered before Build.
    /// </summary>
    internal static WebApplication MapIxrarenServices(this WebApplication app)
    {
        // Mapped before the stand-in plug-in handlers, which bind no method: the first service mapped
        // while no method is known adds the one catch-all for unknown services.
        app.MapGrpcService<ServerInfoManagementService>();
        app.MapGrpcService<HealthManagementService>();
        app.MapGrpcService<LicenseService>();
        app.MapGrpcService<PluginService>();
        app.MapGrpcService<DiscoveryService>();
        app.MapGrpcService<DepartmentsManagementService>();
        app.MapGrpcService<AccessLevelsManagementService>();
        app.MapGrpcService<AccessPointsManagementService>();
        app.MapGrpcService<PeopleManagementService>();
        app.MapGrpcService<PhotosManagementService>();
        app.MapGrpcService<VehiclesManagementService>();
        app.MapGrpcService<PinCodesManagementService>();
        app.MapGrpcService<TimezonesManagementService>();
        app.MapGrpcService<IdentifierManagementService>();
        app.MapGrpcService<TimezoneIntervalsManagementService>();
        app.MapGrpcService<TimezoneShiftIntervalsManagementService>();
        app.MapGrpcService<RegionManagmentService>();
        app.MapGrpcService<CategoriesManagementService>();
        app.MapGrpcService<PropertiesSchemaManagementService>();
        app.MapGrpcService<PropertiesManagementService>();
        app.MapGrpcService<BiometricsManagementService>();
        app.MapGrpcService<DynamicService>();
        app.MapGrpcService<PassageManagementService>();
        app.MapGrpcService<ServiceManagement>();

        // Maps the aliased plug-in handler type, not the configuration class.
        app.MapGrpcService<ConfigurationManager>();

        return app;
    }
}
