/*
 * Sets up a web application's database and listener settings from standard input, with environment
 * variables as the fallback. One stdin enumerator is read until it yields either an end-of-input
 * marker, which means the credentials come from the environment, or piped PgCreds. Either way the
 * "up" migration runs first, and then a connection string is added to in-memory configuration.
 * After that, Kestrel gets an HTTP/2 endpoint, the stdin reader is registered as a singleton, and
 * a background task keeps draining the same enumerator.
 */
#pragma warning disable CS1591

using ixraren.boilerplate.common.module;
using ixraren.boilerplate.common.module.hidden;
using ixraren.boilerplate.common.module.hidden.types;
using ixraren.boilerplate.common.module.models;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace ixraren.lib.environmental.module;

public static class InitExtensions
{
    /// <summary>
    /// The outer task completes once the database and listener setup is done. The returned inner
    /// task keeps consuming stdin until the stream ends or the token is cancelled, so callers must
    /// keep or await it.
    /// </summary>
    public static async Task<Task> InitConfig(this WebApplicationBuilder builder, string moduleName,
        string migroName, string dbType, CancellationToken token)
    {
        // Read before stdin is consulted, even when piped credentials arrive later.
        var pgDb = IxrarenEnvironment.GetDbConnect(moduleName);

        var stdIn = new StdInConfiguration();
        // Held in a variable so the background task below can resume exactly where this loop
        // stopped.
        var ie = stdIn.ReadStdIn(Console.OpenStandardInput(), token).GetAsyncEnumerator(token);

        // 1. 環境設定の読み込み
        while (await ie.MoveNextAsync())
        {
            // If the stream ends with neither Eof nor PgCreds, the loop exits without registering
            // any connection string.
            if (ie.Current is Eof) // 通常起動
            {
                var pg = new PgCreds(pgDb.Database, pgDb.Hostname, pgDb.Password, pgDb.Port, pgDb.Username);
                var me = new Migration(pg);
                await me.UseFunction(migroName, "up", "");
                // The migration runs before the connection string is added, and its working
                // directory becomes the base directory for a SQLite file path.
                builder.setDbConfiguration(pg, dbType, me.GetWorkingDirectory(migroName));
                // Only the environment path stores its credentials in the registered
                // configuration; piped credentials are not stored under this key.
                stdIn["postgres-creds"] =
                    new ValueObject { Key = "postgres-creds", SourceType = "PgCreds", Value = pg };
                break;
            }

            if (ie.Current is PgCreds p) // パイプ接続（管理者が直接実行する場合等）
            {
                var mi = new Migration(p);
                await mi.UseFunction(migroName, "up", "");
                builder.setDbConfiguration(p, dbType, mi.GetWorkingDirectory(migroName));
                break;
            }

            // 想定外の値、未実装の値を受理した場合は無視を続ける
        }

        builder.WebHost.ConfigureKestrel(serverOptions =>
        {
            if (IxrarenEnvironment.Ip == "localhost")
                // 開発環境
                serverOptions.ListenLocalhost(int.Parse(IxrarenEnvironment.Port),
                    o => { o.Protocols = HttpProtocols.Http2; });
            else
                // サーバー配置の環境
                serverOptions.ListenAnyIP(int.Parse(IxrarenEnvironment.Port),
                    o => { o.Protocols = HttpProtocols.Http2; });
        });


        builder.Services.AddSingleton(typeof(IIxrarenConfiguration), stdIn);

        // 及び、渡ってくる標準入力の受け取りは継続的に行う。
        return Task.Run(async () =>
        {
            while (await ie.MoveNextAsync()) { }
        }, token);
    }

    /// <summary>
    /// Either "sqlite" or "sqlite3" selects the SQLite key, and a null SQLite string becomes empty.
    /// Any other value writes a Postgres connection string.
    /// </summary>
    private static void setDbConfiguration(this WebApplicationBuilder builder, PgCreds pg, string dbType,
        string baseDir = "")
    {
        // Map db init セクションのデータ構造をメモリ上のデータ構造にマップする。
        if (dbType is "sqlite" or "sqlite3")
            builder.Configuration.AddInMemoryCollection([
                KeyValuePair.Create("ConnectionStrings:Sqlite", pg.GetSqliteString(baseDir) ?? ""),
            ]);
        else
            builder.Configuration.AddInMemoryCollection([
                KeyValuePair.Create("ConnectionStrings:Postgres", pg.GetEfString()),
            ]);
    }
}
