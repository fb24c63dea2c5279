/*
 * Checks that the server-info call names this machine and reports a version. It also checks that
 * the health service answers Serving both to a single check and at the start of a watch.
 */
using Grpc.Core;
using Ixraren.Am;
using Ixraren.Am.Internal;
using Xunit;

namespace Tests.Am;

/// <summary>Server info and the internal health service.</summary>
public class ServerInfoTests(AmHost am) : IClassFixture<AmHost>
{
    [Fact]
    public async Task ServerInfo_AndHealth_Answer()
    {
        var info = await new ServerInfoManagement.ServerInfoManagementClient(am.Host.Channel).GetServerInfoAsync(new());
        Assert.Equal(Environment.MachineName, info.NodeName);
        Assert.NotEmpty(info.Version);

        var health = new Health.HealthClient(am.Host.Channel);
        Assert.Equal(HealthCheckResponse.Types.ServingStatus.Serving, (await health.CheckAsync(new() { Service = "am" })).Status);
        // Watch sends the status and holds the call until the caller ends it.
        using var cancel = new CancellationTokenSource();
        using var watch = health.Watch(new(), cancellationToken: cancel.Token);
        Assert.True(await watch.ResponseStream.MoveNext());
        Assert.Equal(HealthCheckResponse.Types.ServingStatus.Serving, watch.ResponseStream.Current.Status);
        cancel.CancelAfter(500);
        // The client's cancellation makes MoveNext throw Cancelled. Had the server ended the
        // stream itself, MoveNext would return false instead.
        var e = await Assert.ThrowsAsync<RpcException>(() => watch.ResponseStream.MoveNext());
        Assert.Equal(StatusCode.Cancelled, e.StatusCode);
    }
}
