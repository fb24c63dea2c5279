/*
 * Registers the BL client services with a stdin-style configuration whose grpc-channel entry
 * points at a local stub server, then asks the security service for permissions. The stub serves
 * three items, with ap2 listed twice: first with no access, then with Write. The expected Write
 * for ap2 shows the later entry taking effect. An access point given as a single space matches no
 * item and yields Unspecified.
 */
using ixraren.boilerplate.common.module;
using ixraren.boilerplate.common.module.hidden;
using ixraren.boilerplate.common.module.hidden.types;
using ixraren.boilerplate.common.module.models;
using ixraren.lib.bl.module;
using ixraren.lib.bl.module.services;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Norvivio.Bl.Security;
using Xunit;
using static Tests.BlServer;

namespace Tests.Lib;

public class BlSecurityTests
{
    [Fact]
    public async Task GetPermissions_PagesTheBlServer()
    {
        await using var server = await BlServer.Start(
            [Item("ap1", EPluginAccess.PluginAccessRead), Item("ap2", null), Item("ap2", EPluginAccess.PluginAccessWrite)], 2);

        var settings = new StdInConfiguration
        {
            ["grpc-channel"] = new ValueObject { Key = "grpc-channel", Value = new Channel($"localhost:{server.Port}", new SslCredentials("", "")) },
        };
        var services = new ServiceCollection().AddLogging().AddSingleton<IIxrarenConfiguration>(settings);
        services.ConfigureBlClientServices(new ConfigurationBuilder().Build());
        var security = services.BuildServiceProvider().GetRequiredService<IBlSecurityService>();

        Assert.Equal(EPluginAccess.PluginAccessWrite, await security.GetPermissions("role", "node", "ap2", default));
        Assert.Equal(EPluginAccess.PluginAccessUnspecified, await security.GetPermissions("role", "node", " ", default));
    }
}
