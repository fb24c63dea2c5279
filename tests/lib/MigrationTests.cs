using System.Text;
using ixraren.boilerplate.common.module.models;
using ixraren.lib.environmental.module;
using Xunit;

namespace Tests.Lib;

public class MigrationTests
{
    [Fact]
    public async Task Backups_UploadListDownloadRemove()
    {
        var app = $"test_migro_{Guid.NewGuid():N}";
        var migration = new Migration(new PgCreds("db", "localhost", "pw", "5432", "u"));
        var folder = migration.GetWorkingDirectory(app);
        try
        {
            var data = Encoding.UTF8.GetBytes(new string('x', 200_000));
            var name = await migration.UploadBackup(new[] { data[..1000], data[1000..] }.ToAsyncEnumerable(), default, app);

            Assert.Equal([name], migration.ListBackups(app).Select(x => x.name));
            var back = new List<byte>();
            await foreach (var chunk in migration.DownloadBackup(name, default, app)) back.AddRange(chunk);
            Assert.Equal(data, back);

            Assert.False(migration.RemoveBackup("../x.sql", app));
            await Assert.ThrowsAsync<ArgumentException>(async () =>
            {
                await foreach (var _ in migration.DownloadBackup("../x.sql", default, app)) { }
            });
            Assert.True(migration.RemoveBackup(name, app));
            Assert.Empty(migration.ListBackups(app));
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
