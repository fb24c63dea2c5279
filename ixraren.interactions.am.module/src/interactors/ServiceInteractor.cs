/*
 * Exposes backup listing, creation, restore, download, upload and removal by delegating to a
 * Migration built from the "postgres-creds" configuration entry, passing "am_migro" on every call.
 * When that entry is missing or is not a PgCreds, _migration stays null. In that case listing
 * returns empty, restore and create do nothing, removal returns false, and download and upload
 * throw.
 */
using ixraren.boilerplate.common.module;
using ixraren.boilerplate.common.module.models;
using ixraren.lib.environmental.module;
using Microsoft.Extensions.Logging;


namespace ixraren.interactions.am.module.interactors;


/// <summary>
/// Сервисные операции
/// </summary>
public class ServiceInteractor
{
    private readonly ILogger _logger;
    private readonly Migration? _migration;
    
    public ServiceInteractor(ILogger<RegionInteractor> logger,
                             IIxrarenConfiguration ixrarenConfiguration)
    {
        _logger = logger;
        if (ixrarenConfiguration["postgres-creds"]?.Value is PgCreds creds)
        {
            _migration = new (creds);
        }
    }

    public async Task<(string Name, DateTime BackupDate)[]> ListBackups(CancellationToken token)
    {
        // Yield makes the method return to its caller before the synchronous ListBackups call
        // runs.
        await Task.Yield();
        _logger.LogDebug("%%%%>> Request backups list");
        return _migration?.ListBackups("am_migro") ?? [];
    }

    public async Task ApplyBackup(string name, CancellationToken token)
    {
        _logger.LogDebug("%%%%>> ApplyBackup: {name}", name);
        await (_migration?.UseFunction("am_migro", "restore", name) ?? Task.CompletedTask);
    }

    public async Task CreateBackup(CancellationToken token)
    {
        await Task.Yield();
        // The returned value is awaited, so the backup's completion and errors are seen by
        // the caller.
        await (_migration?.UseFunction("am_migro", "backup", "") ?? Task.CompletedTask);
    }

    public IAsyncEnumerable<byte[]> DownloadBackup(string name, CancellationToken token)
    {
        // This is not an iterator method, so a missing Migration throws as soon as the method is
        // called, before any enumeration.
        return _migration?.DownloadBackup(name, token, "am_migro")
               ?? throw new Exception();
    }

    public Task<bool> RemoveBackup(string name, CancellationToken token)
    {
        return Task.FromResult(_migration?.RemoveBackup(name, "am_migro") ?? false);
    }

    public async Task UploadBackup(IAsyncEnumerable<byte[]> requestStream, CancellationToken token)
    {
        // Because this runs inside an async method, the throw faults the returned task; the
        // upload's result is discarded.
        _ = await (_migration ?? throw new Exception()).UploadBackup(requestStream, token, "am_migro");
    }
}
