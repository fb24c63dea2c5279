/*
 * Starts the EM program as a child process for one test class and disposes it when the class
 * finishes. Start writes a fixed local PostgreSQL connection variable into the caller's dictionary
 * before launching, so every host started through it, including those in the auth tests, uses that
 * database.
 */
using Xunit;
namespace Tests.Em;

/// <summary>EM started as the README does, in development mode, with a fresh Sqlite database.</summary>
public sealed class EmHost : IAsyncLifetime
{
    public ProgramHost Host { get; private set; } = null!;

    public static Task<ProgramHost> Start(Dictionary<string, string?> env, IEnumerable<string>? stdin = null, IEnumerable<string>? args = null)
    {
        env["IXRAREN.APP.EM_NGP_DATABASE_CONNECTION"] = "user=postgres password=postgres host=localhost port=5432 dbname=em_db";
        return ProgramHost.StartAsync(ProgramHost.ProgramPath("Em", "Em.dll"), env, stdin, args: args);
    }

    public async Task InitializeAsync() => Host = await Start(new() { ["IXRAREN_ENV"] = "development" });

    public async Task DisposeAsync() => await Host.DisposeAsync();
}
