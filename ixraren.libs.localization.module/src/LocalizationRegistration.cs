using ixraren.libs.localization.module.impl;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;

namespace ixraren.libs.localization.module;

public class IxrarenLocalizationOptions
{
    /// <summary>
    /// Culture name whose resources are read when the requested culture has no resource file.
    /// </summary>
    public string DefaultCulture { get; set; } = "en-US";
}

public static class LocalizationRegistration
{
    /// <summary>
    /// Options come from the "Localization" section.
    /// </summary>
    public static IServiceCollection AddIxrarenLocalization(this IServiceCollection services, IConfiguration configuration)
    {
        services.Configure<IxrarenLocalizationOptions>(configuration.GetSection("Localization"));
        services.AddSingleton<IStringLocalizerFactory, StringLocalizerFactory>();
        services.AddTransient(typeof(IStringLocalizer<>), typeof(Localizer<>));
        return services;
    }
}
