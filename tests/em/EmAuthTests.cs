/*
 * Starts the EM program without the development variable, so every call must carry an encrypted
 * token header made by the AuthToken helpers. The first test checks that a Writer role may save
 * and that a call without a header is denied. It then checks that 300 concurrent reads,
 * alternating two logins, each get their own login's data. The second test sends a token with no
 * role names, so access comes from a stub BL security server. The test rewrites that server's
 * permission list between calls to check write, read-only and a grant for another access point.
 */
using Grpc.Core;
using Ixraren.Em;
using Norvivio.Bl.Security;
using Xunit;

namespace Tests.Em;

/// <summary>EM without IXRAREN_ENV: callers are authorized from the AES-GCM-encrypted JWT in the header named by encrypted-data.</summary>
public class EmAuthTests
{
    [Fact]
    public async Task EncryptedJwtWithWriterRole_MaySave_WithoutHeaderPermissionDenied_ConcurrentCallersSeeTheirOwn()
    {
        var key = AuthToken.NewKey();
        await using var host = await EmHost.Start(new(), [AuthToken.Setting(key)]);
        var client = new EventManagerConfiguration.EventManagerConfigurationClient(host.Channel);
        var request = new SaveConfigurationRequest { Configuration = new() { Name = "auth", Type = "t", Data = "{}" } };

        var saved = await client.SaveConfigurationAsync(request, AuthToken.Headers(key, "Writer"));
        Assert.Equal("auth", saved.Configuration.Name);

        var e = await Assert.ThrowsAsync<RpcException>(async () => await client.SaveConfigurationAsync(request));
        Assert.Equal(StatusCode.PermissionDenied, e.StatusCode);

        // Concurrent calls of two logins: each call reads its own caller, never another's or none.
        request.Configuration.Data = "{\"user\":2}";
        await client.SaveConfigurationAsync(request, AuthToken.Headers(key, "Writer", "user2"));
        // i % 2 + 1 alternates the logins: i = 0 gives user1, i = 1 gives user2, and so on.
        var logins = Enumerable.Range(0, 300).Select(i => $"user{i % 2 + 1}").ToArray();
        // Task.WhenAll returns results in input order, so data[i] belongs to logins[i].
        var data = await Task.WhenAll(logins.Select(async login =>
            Assert.Single((await client.GetConfigurationAsync(new() { Name = "auth" }, AuthToken.Headers(key, "Reader", login))).Configurations).Data));
        // user1 is expected to see the data of the first save and user2 the data saved just
        // before, so a mixed-up caller shows as a wrong value at that position.
        Assert.Equal(logins.Select(login => login == "user1" ? "{}" : "{\"user\":2}"), data);
    }

    [Fact]
    public async Task RoleIdWithoutRoleNames_IsGrantedByTheHostsBlSecurityForItsAccessPoint()
    {
        var key = AuthToken.NewKey();
        // The list is mutated later in the test, and the following calls are expected to see the
        // new grant, so each call is expected to consult the server again.
        var permissions = new List<ObjectPermissionsInfo> { BlServer.Item("em-ap", EPluginAccess.PluginAccessWrite) };
        await using var bl = await BlServer.Start(permissions, 10);
        // The access point given in the arguments must match the name of the permission item for
        // the grant to apply.
        await using var host = await EmHost.Start(new() { ["NGP_NODE_NAME"] = "node-1" }, [AuthToken.Setting(key), bl.Setting], ["access_point=em-ap"]);
        var client = new EventManagerConfiguration.EventManagerConfigurationClient(host.Channel);
        var request = new SaveConfigurationRequest { Configuration = new() { Name = "bl", Type = "t", Data = "{}" } };
        var headers = AuthToken.Headers(key, null);

        await client.SaveConfigurationAsync(request, headers);

        // Lowering the grant to read still allows the get below but denies the save.
        permissions[0] = BlServer.Item("em-ap", EPluginAccess.PluginAccessRead);
        Assert.Equal("bl", Assert.Single((await client.GetConfigurationAsync(new() { Name = "bl" }, headers)).Configurations).Name);
        var e = await Assert.ThrowsAsync<RpcException>(async () => await client.SaveConfigurationAsync(request, headers));
        Assert.Equal(StatusCode.PermissionDenied, e.StatusCode);

        // A grant for another access point only.
        permissions[0] = BlServer.Item("other-ap", EPluginAccess.PluginAccessWrite);
        // With the only grant on another access point, even reading is denied.
        e = await Assert.ThrowsAsync<RpcException>(async () => await client.GetConfigurationAsync(new() { Name = "bl" }, headers));
        Assert.Equal(StatusCode.PermissionDenied, e.StatusCode);
    }
}
