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
        // A call from a browser origin is answered with CORS headers.
        using var call = new ServerInfoManagement.ServerInfoManagementClient(am.Host.Channel).GetServerInfoAsync(new(), new Metadata { { "origin", "http://example.org" } });
        Assert.Equal("*", (await call.ResponseHeadersAsync).GetValue("access-control-allow-origin"));
        var info = await call;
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
        var e = await Assert.ThrowsAsync<RpcException>(() => watch.ResponseStream.MoveNext());
        Assert.Equal(StatusCode.Cancelled, e.StatusCode);
    }
}
