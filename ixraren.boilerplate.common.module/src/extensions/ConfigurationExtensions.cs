/*
 * Shortcut accessors over the configuration indexer: each fetches a setting by its fixed key and,
 * in the typed variants, converts it to a model type through ISetting.Get.
 */
using ixraren.boilerplate.common.module.models;
using System.Text.Json;

namespace ixraren.boilerplate.common.module.extensions;

public static class ConfigurationExtensions
{
    public static ISetting? GetChannelSettings(this IIxrarenConfiguration config) => config["grpc-channel"];
    public static ISetting? GetAuthorizationSettings(this IIxrarenConfiguration config) => config["authorization"];
    public static ISetting? GetEncryptedDataSettings(this IIxrarenConfiguration config) => config["encrypted-data"];
    public static ISetting? GetPostgresCredsSettings(this IIxrarenConfiguration config) => config["postgres-creds"];

    /// <summary>
    /// The null-conditional call means a missing setting yields null without calling Get; otherwise
    /// the result is whatever ISetting.Get returns for that model type.
    /// </summary>
    public static Channel? GetChannel(this IIxrarenConfiguration config) => config.GetChannelSettings()?.Get<Channel>();
    public static Auth? GetAuth(this IIxrarenConfiguration config) => config.GetAuthorizationSettings()?.Get<Auth>();
    public static EncryptionScheme? GetEncryptedData(this IIxrarenConfiguration config) => config.GetEncryptedDataSettings()?.Get<EncryptionScheme>();
    public static PgCreds? GetPgCreds(this IIxrarenConfiguration config) => config.GetPostgresCredsSettings()?.Get<PgCreds>();
}
