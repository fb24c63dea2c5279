/*
 * Registers this library's services on a dependency-injection container: the framework memory
 * cache and logging, then the ICache implementation, returning the same collection so calls can
 * chain.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using ixraren.boilerplate.common.module.hidden;

namespace ixraren.boilerplate.common.module
{
public static class BoilerplateRegistration
    {
        public static IServiceCollection AddIxrarenBoilerPlate(this IServiceCollection services, IConfiguration configuration)
        {
            //add cache
            services.AddMemoryCache();
            //add logging
            services.AddLogging();


            //add cache impl
            services.AddSingleton<ICache, Cache>();
            return services;
        }


    }
}
