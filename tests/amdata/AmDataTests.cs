using ixraren.data.am.module;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using Xunit;

namespace Tests.AmData;

/// <summary>The AM data layer on PostgreSQL, on a database that am_migro made, through its registered services.</summary>
public class AmDataTests(AmDataFixture fixture) : IClassFixture<AmDataFixture>
{
    [Fact]
    public async Task Schema_has_every_column_of_both_contexts_with_its_nullability()
    {
        var columns = new HashSet<string>();
        await using (var connection = new NpgsqlConnection(fixture.ConnectionString))
        {
            await connection.OpenAsync();
            await using var reader = await new NpgsqlCommand("SELECT table_name || '.' || column_name || ' ' || is_nullable " +
                "FROM information_schema.columns WHERE table_schema = 'public'", connection).ExecuteReaderAsync();
            while (await reader.ReadAsync()) columns.Add(reader.GetString(0));
        }

        using var scope = fixture.Services.CreateScope();
        var expected = new[] { "AmContext", "DynamicContext" }
            .Select(x => (DbContext)scope.ServiceProvider.GetRequiredService(
                typeof(DataServices).Assembly.GetType($"ixraren.data.am.module.db.{x}")!))
            .SelectMany(x => x.Model.GetEntityTypes())
            .SelectMany(e => e.GetProperties().Select(p => (Table: StoreObjectIdentifier.Table(e.GetTableName()!), Property: p)))
            .Select(x => $"{x.Table.Name}.{x.Property.GetColumnName(x.Table)} {(x.Property.IsColumnNullable(x.Table) ? "YES" : "NO")}");
        Assert.Empty(expected.Where(x => !columns.Contains(x)));
    }
}
