using ixraren.data.em.module.repositories;
using ixraren.data.em.module.db;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using ixraren.data.em.module.interfaces;
using ixraren.data.em.module.models;

namespace ixraren.data.em.module;

/// <summary>
/// Класс для настройки сервисов модуля.
/// </summary>
public static class DataServices
{
    /// <summary>
    /// Настройка сервисов.
    /// </summary>
    /// <param name="services">Коллекция сервисов.</param>
    /// <param name="configuration">Конфигурация.</param>
    /// <returns>Коллекция сервисов.</returns>
    public static IServiceCollection AddDataServices(this IServiceCollection services,
        IConfiguration configuration)
    {
        //Регистрация менеджера транзакций
        services.AddScoped<IRepositoriesCollection, RepositoriesCollection>();

        //Регистрация репозиториев
        services.AddScoped<IRepository<ConfigurationOutput, ConfigurationFilterOptions>, ConfigRepository>();
        services.AddScoped<IRepository<TemplateOutput, TemplateFilterOptions>, TemplatesRepository>();
        // Resolves through the interface registration so both interfaces share one scoped
        // instance; a second AddScoped of the class would create a separate repository.
        services.AddScoped<ITemplatesRepository, TemplatesRepository>(sp =>
            (TemplatesRepository)sp.GetRequiredService<IRepository<TemplateOutput, TemplateFilterOptions>>());

        //Регистрация маппера
        services.AddAutoMapper(typeof(DataServices));

        // Регистрируем DbContext
        AddDbContext<EmContext>(services, configuration);

        // The context is registered last; order does not matter for resolution since nothing is
        // built until the provider is created.
        return services;
    }

    /// <summary>
    ///     Метод регистрации контекста БД.
    /// </summary>
    internal static IServiceCollection AddDbContext<T>(IServiceCollection services, IConfiguration configuration)
        where T : DbContext
    {
        //Scoped - регистрация для каждого рабочего вызова Api через middleware
        //Под применением каждый вызов получает свой контекст
        services.AddDbContext<T>(
            (sp, options) => { options.UseSqlite(sp.GetRequiredService<IConfiguration>().GetConnectionString("Sqlite")); });
        // The connection string is read from the provider's configuration at context creation, not
        // from the parameter passed in, so a missing "Sqlite" entry only fails when a context is
        // first resolved.
        return services;
    }

    /// <summary>
    ///     Метод регистрации контекста БД.
    /// </summary>
    internal static IServiceCollection AddDbContextFactory<TContext>(IServiceCollection services,
        IConfiguration configuration)
        where TContext : DbContext
    {
        // Singleton - регистрация для каждого рабочего Disposable метода через фабрику
        // Под применением каждый вызов получает свой контекст
        services.AddDbContextFactory<TContext>((sp, options) => options.UseSqlite(sp.GetRequiredService<IConfiguration>().GetConnectionString("Sqlite")),
            ServiceLifetime.Singleton);
        // A singleton factory creates contexts on demand; each created context must be disposed by
        // its user.
        return services;
    }
}
