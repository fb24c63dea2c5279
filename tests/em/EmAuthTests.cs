using Grpc.Core;
using Ixraren.Em;
using Xunit;

namespace Tests.Em;

/// <summary>EM without IXRAREN_ENV: callers are authorized from the AES-GCM-encrypted JWT in the header named by encrypted-data.</summary>
public class EmAuthTests
{
    [Fact]
    public async Task EncryptedJwtWithWriterRole_MaySave_WithoutHeaderPermissionDenied()
    {
        var key = AuthToken.NewKey();
        await using var host = await EmHost.Start(new(), [AuthToken.Setting(key)]);
        var client = new EventManagerConfiguration.EventManagerConfigurationClient(host.Channel);
        var request = new SaveConfigurationRequest { Configuration = new() { Name = "auth", Type = "t", Data = "{}" } };

        var saved = await client.SaveConfigurationAsync(request, AuthToken.Headers(key, "Writer"));
        Assert.Equal("auth", saved.Configuration.Name);

        var e = await Assert.ThrowsAsync<RpcException>(async () => await client.SaveConfigurationAsync(request));
        Assert.Equal(StatusCode.PermissionDenied, e.StatusCode);
    }
}
