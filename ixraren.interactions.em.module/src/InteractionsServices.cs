/*
 * Registers the EM interaction services in the same pattern as AM, but without validators. It adds
 * the data services, AutoMapper profiles from this assembly, three transient interactors and a
 * singleton server info service. It then adds a scoped session and one shared gRPC context.
 */
using ixraren.interactions.em.module.interactors;
using ixraren.interactions.em.module.services;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using ixraren.boilerplate.common.module;
using ixraren.lib.environmental.module;

namespace ixraren.interactions.em.module
{
    public static class InteractionsServices
    {
        public static IServiceCollection AddInteractions(this IServiceCollection services, IConfiguration configuration)
        {
            data.em.module.DataServices.AddDataServices(services, configuration);

            services.AddAutoMapper(typeof(InteractionsServices));

            services.AddTransient<ConfigurationsInteractor>();
            services.AddTransient<TemplatesInteractor>();
            services.AddTransient<ServerInfoInteractor>();
            services.AddSingleton<ServerInfoService>();

            services.AddScoped<IGrpcSession, GrpcSession>();
            // The three interface registrations forward to this single instance, so they share one
            // ServerCallContext.
            services.AddSingleton<GrpcContext>();
            services.AddSingleton<IGrpcContext>(x => x.GetRequiredService<GrpcContext>());
            services.AddSingleton<IGrpcContextAccessor>(x => x.GetRequiredService<GrpcContext>());
            services.AddSingleton<IGrpcContextProvider>(x => x.GetRequiredService<GrpcContext>());

            return services;
        }
    }
}
