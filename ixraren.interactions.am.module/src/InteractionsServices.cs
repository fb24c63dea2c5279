/*
 * Registers the services the interaction layer uses in a service collection. It adds the data
 * services first, then AutoMapper profiles and FluentValidation validators from this assembly, the
 * interactors, the server info service and configured services, and finally the gRPC session and
 * context. It returns the same collection so calls can be chained.
 */
using FluentValidation;
using ixraren.interactions.am.module.interactors;
using ixraren.interactions.am.module.services;
using ixraren.lib.draw.module;
using ixraren.lib.environmental.module;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using ixraren.boilerplate.common.module;

namespace ixraren.interactions.am.module
{
    public static class InteractionsServices
    {
        public static IServiceCollection AddInteractions(this IServiceCollection services, IConfiguration configuration)
        {
            // The data module adds its own services and receives the same configuration object.
            data.am.module.DataServices.AddDataServices(services, configuration);

            services.AddAutoMapper(typeof(InteractionsServices));

            // includeInternalTypes also registers validators declared internal in this assembly.
            services.AddValidatorsFromAssemblyContaining(typeof(InteractionsServices), includeInternalTypes: true);
#pragma warning disable CS0618
            // IValidatorFactory is obsolete in FluentValidation, so warning CS0618 is silenced
            // only around this one registration.
            services.AddSingleton<IValidatorFactory, ServiceProviderValidatorFactory>();
#pragma warning restore CS0618

            // Interactors are transient, so every resolution gets a new instance.
            services.AddTransient<AccessPointsInteractor>();
            services.AddTransient<BiometricsInteractor>();
            services.AddTransient<DepartmentsInteractor>();
            services.AddTransient<DynamicUpdatesInteractor>();
            services.AddTransient<IdentifiersInteractor>();
            services.AddTransient<IntervalInteractor>();
            services.AddTransient<LevelsInteractor>();
            services.AddTransient<PersonPassagesInteractor>();
            services.AddTransient<PhotosInteractor>();
            services.AddTransient<PinCodesInteractor>();
            services.AddTransient<PropertiesInteractor>();
            services.AddTransient<PropertyCategoriesInteractor>();
            services.AddTransient<PropertySchemaInteractor>();
            services.AddTransient<PropertySchemeInteractor>();
            services.AddTransient<RegionInteractor>();
            services.AddTransient<ServerInfoInteractor>();
            services.AddTransient<ServiceInteractor>();
            services.AddTransient<ShiftIntervalInteractor>();
            services.AddTransient<TimezoneInteractor>();
            services.AddTransient<VehiclesInteractor>();
            services.AddTransient<PeopleInteractor>();

            services.AddSingleton<ServerInfoService>();
            services.ConfigureServices(configuration);

            // The session is scoped, so each request scope gets its own session id and claims,
            // taken from the call current when it is built.
            services.AddScoped<IGrpcSession, GrpcSession>();
            // One GrpcContext singleton backs all three interfaces. The factories resolve that
            // instance, so every interface sees the same AsyncLocal call context, whereas a
            // separate AddSingleton per interface would create separate objects.
            services.AddSingleton<GrpcContext>();
            services.AddSingleton<IGrpcContext>(x => x.GetRequiredService<GrpcContext>());
            services.AddSingleton<IGrpcContextAccessor>(x => x.GetRequiredService<GrpcContext>());
            services.AddSingleton<IGrpcContextProvider>(x => x.GetRequiredService<GrpcContext>());

            return services;
        }
    }
}
