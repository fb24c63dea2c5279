/*
 * Exposes backup management over gRPC, letting clients list, create, apply and remove backups and
 * stream them down and up. Reads run under the Read policy and changes under the Write policy.
 * Each call forwards to ServiceInteractor with the call's cancellation token. Download turns the
 * interactor's async sequence of byte buffers into a server stream, one message per buffer. Upload
 * runs the other way: client chunks are pushed into a bounded channel, and the interactor reads
 * from that channel while the client is still sending.
 */
using ixraren.interactions.am.module.interactors;
using Ixraren.Am.Internal;

using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;

using Grpc.Core;

using Microsoft.AspNetCore.Authorization;

using System.Threading.Channels;

using Empty = Google.Protobuf.WellKnownTypes.Empty;

namespace ixraren.interactions.am.module.handlers.grpc;

public class ServiceManagement : Service.ServiceBase
{
    private readonly ILogger _logger;
    private readonly ServiceInteractor _interactor;

    public ServiceManagement(
        ILogger<PassageManagementService> logger,
        ServiceInteractor interactor)
    {
        _logger = logger;
        _interactor = interactor;
    }

    [Authorize(Policy = "Read")]
    public override async Task<ListBackupResponse> ListBackups(ListBackupRequest request, ServerCallContext context)
    {
        var backups = await _interactor.ListBackups(context.CancellationToken);
        var response = new ListBackupResponse();
        // Each tuple from the interactor becomes one BackupInfo, where Item1 is the name and Item2
        // is converted to a protobuf Timestamp.
        response.BackupInfos.AddRange(backups.Select(x => new BackupInfo()
        {
            Name = x.Item1,
            Timestamp = x.Item2.ToTimestamp()
        }));
        return response;
    }

    [Authorize(Policy = "Write")]
    public override async Task<Empty> ApplyBackup(BackupRequest request, ServerCallContext context)
    {
        await _interactor.ApplyBackup(request.Name, context.CancellationToken);
        return new Empty();
    }

    [Authorize(Policy = "Write")]
    public override async Task<Empty> CreateBackup(Empty request, ServerCallContext context)
    {
        await _interactor.CreateBackup(context.CancellationToken);
        return new Empty();
    }

    [Authorize(Policy = "Read")]
    public override async Task DownloadBackup(BackupRequest request, IServerStreamWriter<DownloadBackupResponse> responseStream, ServerCallContext context)
    {
        // One response message is written per buffer, and each write is awaited before the next
        // buffer is pulled, so at most one write is pending on the stream.
        await foreach (var buffer in _interactor.DownloadBackup(request.Name, context.CancellationToken))
        {
            var response = new DownloadBackupResponse()
            { 
                Content = ByteString.CopyFrom(buffer)
            };
            await responseStream.WriteAsync(response);
        }
    }

    [Authorize(Policy = "Write")]
    public override async Task<Empty> RemoveBackup(BackupRequest request, ServerCallContext context)
    {
        await _interactor.RemoveBackup(request.Name, context.CancellationToken);
        return new Empty();
    }

    [Authorize(Policy = "Write")]
    public override async Task<Empty> UploadBackup(IAsyncStreamReader<UploadBackupRequest> requestStream, ServerCallContext context)
    {
        // With capacity 10, at most ten chunks wait between the request reader and the interactor.
        // Once the channel is full, WriteAsync below waits, which holds reading of the client
        // stream to the interactor's pace.
        var channel = Channel.CreateBounded<byte[]>(10);
        Task? uploadTask = null;
        await foreach (var req in requestStream.ReadAllAsync(context.CancellationToken))
        {
            // The interactor starts on the first chunk, so an empty request stream never calls
            // UploadBackup and simply returns Empty.
            if (uploadTask == null)
            {
                uploadTask = _interactor.UploadBackup(channel.Reader.ReadAllAsync(context.CancellationToken), context.CancellationToken);
                // When the interactor stops early, the channel is closed with its error, so a
                // write waiting on a full channel fails instead of hanging.
                _ = uploadTask.ContinueWith(t => channel.Writer.TryComplete(t.Exception), TaskScheduler.Default);
            }
            // ToByteArray copies the chunk's bytes into a new array before it enters the channel.
            await channel.Writer.WriteAsync(req.Content.ToByteArray());
        }
        // Completing the channel ends the interactor's read, and awaiting it returns only once the
        // file is whole (its errors surface here).
        channel.Writer.TryComplete();
        if (uploadTask != null) await uploadTask;
        return new Empty();
    }
}
