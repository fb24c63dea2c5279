using System.Text.Json.Serialization;

namespace ixraren.lib.bl.module.models;

/// <summary>
/// Модель определения параметров подключения к IXRAREN
/// </summary>
public record Channel(
    [property: JsonPropertyName("serverEndpoint")] string ServerEndpoint,
    [property: JsonPropertyName("sslCredentials")] SslCredentials SslCredentials
);

/// <summary>
/// Модель определения настроек SSL доступа
/// </summary>
public record SslCredentials(
    [property: JsonPropertyName("pemRootCerts")] string PemRootCerts,
    [property: JsonPropertyName("serverNameOverride")] string ServerNameOverride
);

/// <summary>
/// Модель определения настроек аутентификации
/// </summary>
public record ApiKeyAuth(
    [property: JsonPropertyName("key")] string Key,
    [property: JsonPropertyName("value")] string Value
);

/// <summary>
/// Модель определения настроек доступа (аутентификации) к IXRAREN
/// </summary>
public record Auth(
    [property: JsonPropertyName("apiKeyAuth")] ApiKeyAuth ApiKeyAuth
);

/// <summary>
/// Модель учетных данный для доступа к серверу IXRAREN
/// </summary>
public class Credentials
{
    /// <summary>
    /// Параметры подключения
    /// </summary>
    public Channel? Channel { get; set; }
    /// <summary>
    /// Параметры аутентификации
    /// </summary>
    public Auth? Auth { get; set; }
}
