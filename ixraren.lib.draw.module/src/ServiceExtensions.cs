/*
 * Registers the image converter with dependency injection, so each request for IImageConverter
 * resolves a new ImageConverter instance.
 */
using ixraren.lib.draw.module.service;
using ixraren.lib.draw.module.service.impl;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace ixraren.lib.draw.module;

public static class ServiceExtensions
{
    public static void ConfigureServices(this IServiceCollection services, IConfiguration config)
    {
        services.AddTransient<IImageConverter, ImageConverter>();
    }
}
