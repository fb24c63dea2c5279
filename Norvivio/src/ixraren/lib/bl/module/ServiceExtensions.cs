using System;
using System.Threading.Tasks;
using ixraren.boilerplate.common.module;
using ixraren.boilerplate.common.module.extensions;
using ixraren.boilerplate.common.module.models;
using ixraren.lib.bl.module.services;
using Grpc.Core;
using Grpc.Net.Client;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace ixraren.lib.bl.module;

public static class ServiceExtensions
{
    // Название библиотеки. Используется для регистрации сервисов DI с ключом
    internal const string ASM = "ixraren.lib.bl";
    // Регистрация клиентских сервисов
    public static void ConfigureBlClientServices(this IServiceCollection services, IConfiguration config)
    {
        // grpc канал с BlAPI
        services.AddKeyedSingleton(ASM, (sp, x) =>
        {
            // This is resolved on the first request for the channel, not at registration, so
            // IIxrarenConfiguration only has to be registered before the channel is first used.
            IIxrarenConfiguration ixraren = sp.GetRequiredService<IIxrarenConfiguration>();
            Channel? channel = ixraren.GetChannel();
            Auth? auth = ixraren.GetAuth();
            string? serverEndpoint = channel?.ServerEndpoint;
            // A non-blank endpoint selects TLS. A blank or missing endpoint falls back to plain
            // HTTP on the loopback address with its default port.
            bool secure = !string.IsNullOrWhiteSpace(serverEndpoint);
            Uri address = secure ? new Uri($"https://{serverEndpoint}") : new Uri("http://127.0.0.1");
            string? authKey = auth?.ApiKeyAuth.Key;
            string? authValue = auth?.ApiKeyAuth.Value;
            // Both the header name and its value must be non-blank. If only one of them is set, no
            // API key is sent.
            bool withAuth = (!string.IsNullOrWhiteSpace(authKey) && !string.IsNullOrWhiteSpace(authValue));
            GrpcChannelOptions options = new();
            // The API key is attached only to the TLS channel. The loopback HTTP address gets no
            // credentials.
            if (secure && withAuth)
            {
                CallCredentials callCredentials = CallCredentials.FromInterceptor(
                    new AsyncAuthInterceptor((_, metadata) =>
                    {
                        // This runs on every call and adds the configured name and value as a
                        // metadata header.
                        metadata.Add($"{authKey}", $"{authValue}");
                        return Task.CompletedTask;
                    }));
                options.Credentials = ChannelCredentials.Create(ChannelCredentials.SecureSsl, callCredentials);
               
            }
            // There is one channel per container, keyed by ASM, and every transient
            // SecurityService shares it.
            return GrpcChannel.ForAddress(address, options);
        });
        // сервис безопасности
        services.AddTransient<IBlSecurityService, SecurityService>();
    }
}
