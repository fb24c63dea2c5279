using System.Diagnostics;
using ixraren.boilerplate.common.module;
using ixraren.data.am.module;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using Xunit;

namespace Tests.AmData;

/// <summary>
/// A fresh PostgreSQL database (localhost:5432, postgres/postgres) made by <c>am_migro up</c> from the test
/// output, with the arguments and working folder the AM program uses; then the AM data services as the program
/// registers them (AddDataServices with ConnectionStrings:Postgres). The database is dropped at the end.
/// </summary>
public sealed class AmDataFixture : IAsyncLifetime
{
    private readonly string _database = $"amdata_{Guid.NewGuid():N}";
    private readonly string _folder = Directory.CreateTempSubdirectory("am_migro_folder").FullName;
    public ServiceProvider Services { get; private set; } = null!;

    public string ConnectionString => $"Host=localhost;Port=5432;Username=postgres;Password=postgres;Database={_database}";

    private async Task<(int ExitCode, string Output)> Migro(string func)
    {
        var psi = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "am_migro"))
        {
            WorkingDirectory = _folder, RedirectStandardOutput = true, RedirectStandardError = true,
        };
        foreach (var arg in new[] { $"-db={_database}", "-host=localhost", "-port=5432", "-user=postgres",
                     "-pass=postgres", $"-func={func}", "-backup_file=" })
            psi.ArgumentList.Add(arg);
        using var process = Process.Start(psi)!;
        var output = await Task.WhenAll(process.StandardOutput.ReadToEndAsync(), process.StandardError.ReadToEndAsync());
        await process.WaitForExitAsync();
        return (process.ExitCode, string.Concat(output));
    }

    public async Task InitializeAsync()
    {
        var (code, output) = await Migro("up");
        Assert.True(code == 0, output);

        // The two cleaning jobs are not durable: like am.settings.json, the configuration schedules them.
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["ConnectionStrings:Postgres"] = ConnectionString,
            ["Jobs:0:name"] = "DynamicChangesCleaning", ["Jobs:0:cron"] = "0 0 3 * * ?", ["Jobs:0:archive_depth"] = "30.00:00:00",
            ["Jobs:1:name"] = "PassagesCleaning", ["Jobs:1:cron"] = "0 30 3 * * ?", ["Jobs:1:archive_depth"] = "365.00:00:00",
        }).Build();
        var services = new ServiceCollection();
        services.AddLogging();
        services.AddSingleton<IConfiguration>(configuration);
        // Outside a gRPC call, as a test is (the program registers ixraren.interactions.am.module's GrpcContext).
        services.AddSingleton<IGrpcContext, NoGrpcContext>();
        services.AddDataServices(configuration);
        Services = services.BuildServiceProvider();
    }

    public async Task DisposeAsync()
    {
        await Services.DisposeAsync();
        NpgsqlConnection.ClearAllPools();
        await using var connection = new NpgsqlConnection(ConnectionString.Replace(_database, "postgres"));
        await connection.OpenAsync();
        await new NpgsqlCommand($"DROP DATABASE IF EXISTS \"{_database}\" WITH (FORCE)", connection).ExecuteNonQueryAsync();
        Directory.Delete(_folder, true);
    }

    private sealed class NoGrpcContext : IGrpcContext
    {
        public bool Available => false;
        public object? GetService(Type serviceType) => null;
    }
}
