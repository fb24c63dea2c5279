/*
 * Runs an external migration executable against a PostgreSQL database and manages the backup files
 * kept in a per-tool folder. Every public method resolves that folder through GetWorkingDirectory,
 * which creates it on demand under WORKING_DIR. Uploads are written to a new file with a timestamp
 * name, and downloads are streamed back in chunks. Names given for removal or download first pass
 * through ResolveBackupPath, which rejects any name that resolves outside the folder.
 */
using System.Diagnostics;
using ixraren.boilerplate.common.module.models;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ixraren.lib.environmental.module;

public class Migration(PgCreds creds)
{
    const int CHUNK_SIZE = 128024;

    PgCreds _pg = creds;

    /// <summary>
    /// Read again on each access, so a change to the environment variable takes effect without
    /// rebuilding the object.
    /// </summary>
    internal string WORKING_DIR => Environment.GetEnvironmentVariable("NGP_IXRAREN_DATA_PATH") ?? AppContext.BaseDirectory;

    public async Task UseFunction(string migrationApp = "am_migro", string func = "up", string backupFile = "")
    {
        Console.WriteLine("======================= MIGRATION =======================");

        migrationApp = Path.Combine(AppContext.BaseDirectory, migrationApp);
        // Only the file name without extension is used, so "am_migro" maps to
        // "<WORKING_DIR>/am_migro_folder" even though migrationApp is now a full path.
        var workingDir = GetWorkingDirectory(migrationApp);
        Console.WriteLine("======================= Migrator Path: {0}", migrationApp);

        // Each entry goes into ArgumentList separately, so values containing spaces are not split;
        // backup_file is sent even when empty.
        string[] args =
        [
            $"-db={_pg.Database}",
            $"-host={_pg.Host}",
            $"-port={_pg.Port}",
            $"-user={_pg.User}",
            $"-pass={_pg.Password}",
            $"-func={func}",
            $"-backup_file={backupFile}"
        ];
        using var process = new Process();

        process.StartInfo.FileName = migrationApp;
        process.StartInfo.RedirectStandardOutput = true;
        process.StartInfo.RedirectStandardError = true;
        // Redirecting the output streams requires this to be false.
        process.StartInfo.UseShellExecute = false;
        process.StartInfo.WorkingDirectory = workingDir;
        foreach (var arg in args)
        {
            process.StartInfo.ArgumentList.Add(arg);
        }

        process.Start();

        var stdOut = process.StandardOutput;
        var stdErr = process.StandardError;

        // Both streams are drained at the same time, so a full buffer on one cannot stall the
        // child while only the other is read.
        var t1 = Task.Run(async () =>
        {
            while (!process.HasExited)
            {
                Console.WriteLine(await stdOut.ReadLineAsync());
            }
        });
        var t2 = Task.Run(async () =>
        {
            while (!process.HasExited)
            {
                Console.WriteLine(await stdErr.ReadLineAsync());
            }
        });

        await Task.WhenAll(t1, t2);
        // The reader loops stop on HasExited; waiting here ensures ExitCode is available before it
        // is checked.
        await process.WaitForExitAsync();
        if (process.ExitCode != 0)
        {
            throw new InvalidOperationException($"Migration tool exited with code {process.ExitCode}.");
        }

        Console.WriteLine("===================== MIGRATION END =====================");
    }

    public (string name, DateTime created)[] ListBackups(string migrationApp = "am_migro")
    {
        var folder = new DirectoryInfo(GetWorkingDirectory(migrationApp));
        var files = folder.GetFiles();
        List<(string name, DateTime created)> list = [];
        // Lists top-level files only, each with its name and UTC creation time.
        list.AddRange(files.Select(x => (x.Name, x.CreationTimeUtc)));
        return list.ToArray();
    }

    public bool RemoveBackup(string backupName, string migrationApp = "am_migro")
    {
        // Unknown names and names outside the folder return false instead of throwing.
        var path = ResolveBackupPath(GetWorkingDirectory(migrationApp), backupName);
        if (path is not null && File.Exists(path))
        {
            File.Delete(path);
            return true;
        }
        return false;
    }

    public async ValueTask<string> UploadBackup(IAsyncEnumerable<byte[]> reader, CancellationToken token, string migrationApp = "am_migro")
    {
        // The name is the UTC time to the millisecond, giving 17 digits plus ".sql"; CreateNew
        // throws if that file already exists.
        var name = $"{DateTime.UtcNow:yyyyMMddHHmmssfff}.sql";
        var path = Path.Combine(GetWorkingDirectory(migrationApp), name);

        using FileStream writer = new(path, FileMode.CreateNew);

        await foreach (var item in reader)
        {
            await writer.WriteAsync(item, token);
        }
        return name;
    }

    public async IAsyncEnumerable<byte[]> DownloadBackup(string name, [EnumeratorCancellation] CancellationToken token, string migrationApp = "am_migro")
    {
        // The iterator body is deferred, so an invalid name throws on the first MoveNextAsync and
        // not at the call.
        var filePath = ResolveBackupPath(GetWorkingDirectory(migrationApp), name)
            ?? throw new ArgumentException("Backup name must refer to a file inside the backup folder.", nameof(name));

        using FileStream reader = new(filePath, FileMode.Open);
        byte[] buffer = new byte[CHUNK_SIZE];
        while (true)
        {
            var read = await reader.ReadAsync(buffer, token);
            if (read == 0) break;

            // Copies the filled part so each yielded array is independent of the reused buffer;
            // the last chunk may be shorter.
            var bytes = buffer[..read].ToArray();
            yield return bytes;
        }
    }

    private static string? ResolveBackupPath(string folder, string backupName)
    {
        var root = Path.GetFullPath(folder);
        var path = Path.GetFullPath(Path.Combine(root, backupName));
        var relative = Path.GetRelativePath(root, path);
        // With root "/data/f", the name "../x" gives relative "../x" and returns null; "." means
        // the name resolved to the folder itself, and a rooted result means a different drive.
        if (relative == "." || relative == ".." || Path.IsPathRooted(relative)
            || relative.StartsWith(".." + Path.DirectorySeparatorChar)
            || relative.StartsWith(".." + Path.AltDirectorySeparatorChar))
        {
            return null;
        }
        return path;
    }

    public string GetWorkingDirectory(string migrationApp)
    {
        var folder = Path.Combine(WORKING_DIR, Path.GetFileNameWithoutExtension(migrationApp) + "_folder");
        if (!Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }
        return folder;
    }
}
