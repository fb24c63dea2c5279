using Npgsql;
using Xunit;
namespace Tests.Am;

/// <summary>
/// AM started as the README does, in development mode, on a fresh PostgreSQL database (created by its
/// am_migro at start, dropped at the end).
/// </summary>
public sealed class AmHost : IAsyncLifetime
{
    public string Database { get; } = $"am_{Guid.NewGuid():N}";
    public ProgramHost Host { get; private set; } = null!;

    /// <summary>Starts AM with the given environment and stdin lines; DisposeAsync stops it and drops the database.</summary>
    public async Task<ProgramHost> Start(Dictionary<string, string?> env, IEnumerable<string>? stdin = null)
    {
        env["IXRAREN.APP.AM_NGP_DATABASE_CONNECTION"] = $"user=postgres password=postgres host=localhost port=5432 dbname={Database}";
        return Host = await ProgramHost.StartAsync(ProgramHost.ProgramPath("Am", "Am.dll"), env, stdin);
    }

    public async Task InitializeAsync() => Host = await Start(new() { ["IXRAREN_ENV"] = "development" });

    public async Task DisposeAsync()
    {
        await Host.DisposeAsync();
        NpgsqlConnection.ClearAllPools();
        await using var connection = new NpgsqlConnection("Host=localhost;Username=postgres;Password=postgres;Database=postgres");
        await connection.OpenAsync();
        await using var drop = new NpgsqlCommand($"DROP DATABASE IF EXISTS \"{Database}\" WITH (FORCE)", connection);
        await drop.ExecuteNonQueryAsync();
    }
}
