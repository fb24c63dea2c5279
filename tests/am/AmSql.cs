using Npgsql;
namespace Tests.Am;

/// <summary>Writes rows straight into the test database: rows of other jobs (schemes, timezones), and
/// rows no rpc writes.</summary>
public static class AmSql
{
    public static async Task Sql(this AmHost am, string sql, params (string Name, object Value)[] parameters)
    {
        await using var db = new NpgsqlConnection($"Host=localhost;Username=postgres;Password=postgres;Database={am.Database}");
        await db.OpenAsync();
        await using var command = new NpgsqlCommand(sql, db);
        foreach (var (name, value) in parameters) command.Parameters.AddWithValue(name, value);
        await command.ExecuteNonQueryAsync();
    }

    public static async Task<Guid> Insert(this AmHost am, string sql)
    {
        var id = Guid.NewGuid();
        await am.Sql(sql, ("id", id));
        return id;
    }
}
