using Npgsql;
namespace Tests.Am;

/// <summary>Writes rows another job owns (schemes, timezones) straight into the test database.</summary>
public static class AmSql
{
    public static async Task<Guid> Insert(this AmHost am, string sql)
    {
        var id = Guid.NewGuid();
        await using var db = new NpgsqlConnection($"Host=localhost;Username=postgres;Password=postgres;Database={am.Database}");
        await db.OpenAsync();
        await using var insert = new NpgsqlCommand(sql, db);
        insert.Parameters.AddWithValue("id", id);
        await insert.ExecuteNonQueryAsync();
        return id;
    }
}
