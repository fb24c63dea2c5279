/*
 * These records map JSON fields to properties through explicit names. PgCreds also builds
 * PostgreSQL and SQLite connection strings and parses a PostgreSQL one back into its fields.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ixraren.boilerplate.common.module.models;

public record Channel(
    [property: JsonPropertyName("serverEndpoint")]
    string ServerEndpoint,
    [property: JsonPropertyName("sslCredentials")]
    SslCredentials SslCredentials
);

public record SslCredentials(
    [property: JsonPropertyName("pemRootCerts")]
    string PemRootCerts,
    [property: JsonPropertyName("serverNameOverride")]
    string ServerNameOverride
);

public record ApiKeyAuth(
    [property: JsonPropertyName("key")]
    string Key,
    [property: JsonPropertyName("value")]
    string Value
);

public record Auth(
    [property: JsonPropertyName("apiKeyAuth")]
    ApiKeyAuth ApiKeyAuth
);

/// <summary>
/// Has no JsonPropertyName attributes, so Auth and Channel use their C# names unless the serializer
/// options set a naming policy.
/// </summary>
public record Credentials
{
    public Auth? Auth { get; set; }
    public Channel? Channel { get; set; }
}

public record EncryptedMetadataFields(
    [property: JsonPropertyName("originRequestToken")]
    string OriginRequestToken
);

public record Encryption(
    [property: JsonPropertyName("key")]
    string Key,
    [property: JsonPropertyName("type")]
    string Type
);

public record EncryptionScheme(
    [property: JsonPropertyName("encryptedMetadataFields")]
    EncryptedMetadataFields EncryptedMetadataFields,
    [property: JsonPropertyName("encryption")]
    Encryption Encryption
);








public record PgCreds
(
    [property: JsonPropertyName("database")]
    string Database,
    [property: JsonPropertyName("host")]
    string Host,
    [property: JsonPropertyName("password")]
    string Password,
    [property: JsonPropertyName("port")]
    string Port,
    [property: JsonPropertyName("user")]
    string User
)
{
    /// <summary>
    /// Values are inserted as given. For example, Host "db" and Port "5432" give
    /// "Host=db;Port=5432;…". SSL is turned off and server error detail is included.
    /// </summary>
    public string GetEfString()=>$"Host={Host};Port={Port};Username={User};Password={Password};Database={Database};SSL Mode=disable;Include Error Detail=true";

    /// <summary>
    /// For example, baseDir "/data" and Database "app" give "Data
    /// Source=/data/app.db;Cache=Shared;". A null baseDir makes Path.Combine throw.
    /// </summary>
    public string? GetSqliteString(string? baseDir)=>$"Data Source={System.IO.Path.Combine(baseDir,Database)}.db;Cache=Shared;";
    
    /// <summary>
    /// Returns true only when Database, Host, Password and Username are all non-blank. Port is not
    /// checked, so the builder's default is used when it is absent.
    /// </summary>
    public static bool TryParseConnectionString(string connectionString, out PgCreds result)
    {
        result = null;
        try
        {
            // The builder throws on a malformed string or an unknown key, and the catch below
            // turns that into false.
            var connectionStringBuilder = new Npgsql.NpgsqlConnectionStringBuilder(connectionString);
            
            if (!string.IsNullOrWhiteSpace(connectionStringBuilder.Database) &&
                !string.IsNullOrWhiteSpace(connectionStringBuilder.Host) &&
                !string.IsNullOrWhiteSpace(connectionStringBuilder.Password) &&
                !string.IsNullOrWhiteSpace(connectionStringBuilder.Username))
            {
                // Arguments follow the record's positional order (Database, Host, Password, Port,
                // User), not the order of the checks above.
                result = new PgCreds(
                    connectionStringBuilder.Database,
                    connectionStringBuilder.Host,
                    connectionStringBuilder.Password,
                    connectionStringBuilder.Port.ToString(),
                    connectionStringBuilder.Username
                );
                return true;
            }
            else
            {
                return false;
            }
        }
        catch
        {
            return false;
        }
    }
}

/// <summary>
/// Carries no data, so as a record struct every Eof value equals every other.
/// </summary>
public record struct Eof()
{
}

/// <summary>
/// Yielded for a stdin line whose setting name is unknown.
/// </summary>
public record struct WrongModel()
{
}
