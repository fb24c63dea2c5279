/*
 * Registers the flag pipeline: HasPhotoFlag for Person, a Person flag set keyed by Id that takes
 * every registered Person flag, and the registry that collects all flag sets.
 */
using ixraren.data.am.module.models;

using Microsoft.Extensions.DependencyInjection;

namespace ixraren.data.am.module.repositories.flags;

internal static class EntityFlagServices
{
    public static IServiceCollection AddEntityFlags(this IServiceCollection services)
    {
        services.AddSingleton<IEntityFlag<Person>, HasPhotoFlag>();
        services.AddSingleton<IEntityFlagSet>(x => new EntityFlagSet<Person>(
            y => y.Id,
            x.GetServices<IEntityFlag<Person>>()
        ));
        services.AddSingleton<IEntityFlagRegistry, EntityFlagRegistry>();

        return services;
    }
}
