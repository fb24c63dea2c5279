/*
 * Drives the backup service of a shared AmHost from start to end. A dump is created and
 * downloaded, uploaded back as a second file in two chunks, applied to roll the data back, and
 * then both files are removed. Download gathers a server stream into one byte array; it reads the
 * dump and then compares the uploaded copy byte for byte. A second test starts the program with a
 * wrong database password and expects start-up to throw with the server's message.
 */
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Ixraren.Am;
using Ixraren.Am.Internal;
using Xunit;

namespace Tests.Am;

/// <summary>am_migro: the migration at start, and backups: create, list, download, upload, apply, remove.</summary>
public class BackupsTests(AmHost am) : IClassFixture<AmHost>
{
    [Fact]
    public async Task Backup_CreateDownloadUploadApplyRemove()
    {
        var service = new Service.ServiceClient(am.Host.Channel);
        var departments = new DepartmentManagement.DepartmentManagementClient(am.Host.Channel);
        var before = await AmSeed.Department(am.Host.Channel, "Before");

        // CreateBackup returns once am_migro has written the whole dump.
        await service.CreateBackupAsync(new Empty());
        // Assert.Single relies on the shared host holding no other backup, and the test removes
        // both of its files at the end.
        var created = Assert.Single((await service.ListBackupsAsync(new())).BackupInfos).Name;
        var dump = await Download(service, created);
        Assert.Contains("dump complete", System.Text.Encoding.UTF8.GetString(dump));

        // "After" is created only after the dump, so applying the dump must remove it.
        var after = await AmSeed.Department(am.Host.Channel, "After");

        // Uploaded in chunks (the last one small, so it stays buffered until the upload ends), the file is stored whole.
        using (var upload = service.UploadBackup())
        {
            // dump[..^20] is everything except the last 20 bytes and dump[^20..] is those 20, so
            // the dump must be at least 20 bytes long.
            foreach (var chunk in new[] { dump[..^20], dump[^20..] })
                await upload.RequestStream.WriteAsync(new() { Content = ByteString.CopyFrom(chunk) });
            await upload.RequestStream.CompleteAsync();
            // Awaiting the call waits for the server's reply once the request stream is completed.
            await upload;
        }
        var names = (await service.ListBackupsAsync(new())).BackupInfos.Select(b => b.Name).ToList();
        Assert.Equal(2, names.Count);
        var uploaded = names.Single(n => n != created);
        Assert.Equal(dump, await Download(service, uploaded));

        // Applying the backup restores the dumped data: "Before" is back and "After" is NotFound.
        await service.ApplyBackupAsync(new() { Name = uploaded });
        Assert.Equal("Before", (await departments.GetDepartmentsAsync(new() { Id = before })).Department.Name);
        var gone = await Assert.ThrowsAsync<RpcException>(async () => await departments.GetDepartmentsAsync(new() { Id = after }));
        Assert.Equal(StatusCode.NotFound, gone.StatusCode);

        // Harmless mistake: a name outside the backup folder is refused.
        await Assert.ThrowsAsync<RpcException>(() => Download(service, "../" + created));

        await service.RemoveBackupAsync(new() { Name = created });
        await service.RemoveBackupAsync(new() { Name = uploaded });
        Assert.Empty((await service.ListBackupsAsync(new())).BackupInfos);
    }

    [Fact]
    public async Task Start_WithAFailingMigration_Exits()
    {
        var env = new Dictionary<string, string?> { ["IXRAREN_ENV"] = "development",
            ["IXRAREN.APP.AM_NGP_DATABASE_CONNECTION"] = "user=postgres password=wrong host=localhost port=5432 dbname=am_never" };
        // ProgramHost.StartAsync reports the failed start as InvalidOperationException, and the
        // message check ties it to the database login.
        var e = await Assert.ThrowsAsync<InvalidOperationException>(() => ProgramHost.StartAsync(ProgramHost.ProgramPath("Am", "Am.dll"), env));
        Assert.Contains("password authentication failed", e.Message);
    }

    private static async Task<byte[]> Download(Service.ServiceClient service, string name)
    {
        // The call is disposed when the method returns, after the whole stream has been read.
        using var call = service.DownloadBackup(new() { Name = name });
        var bytes = new List<byte>();
        await foreach (var part in call.ResponseStream.ReadAllAsync())
            bytes.AddRange(part.Content);
        // An empty stream gives an empty array.
        return [.. bytes];
    }
}
