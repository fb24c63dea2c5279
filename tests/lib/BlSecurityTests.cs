using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using ixraren.boilerplate.common.module;
using ixraren.boilerplate.common.module.hidden;
using ixraren.boilerplate.common.module.hidden.types;
using ixraren.boilerplate.common.module.models;
using ixraren.lib.bl.module;
using ixraren.lib.bl.module.services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Norvivio.Bl.Security;
using Xunit;

namespace Tests.Lib;

public class BlSecurityTests
{
    [Fact]
    public async Task GetPermissions_PagesTheBlServer()
    {
        // ConfigureBlClientServices speaks TLS to a configured endpoint: the stand-in serves a
        // self-signed certificate for localhost that this user's root store trusts during the test
        // (its subject is not CN=localhost, a name the machine's own store may already hold).
        using var rsa = RSA.Create(2048);
        var request = new CertificateRequest("CN=BL stand-in", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var san = new SubjectAlternativeNameBuilder();
        san.AddDnsName("localhost");
        request.CertificateExtensions.Add(san.Build());
        using var cert = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
        using var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
        store.Open(OpenFlags.ReadWrite);
        using var trusted = X509CertificateLoader.LoadCertificate(cert.RawData);
        store.Add(trusted);
        try
        {
            ObjectPermissionsInfo Item(string ap, EPluginAccess? access) => new()
            {
                AccessPoint = ap,
                PluginPermissions = access is { } a ? new PluginPermissions { PluginAccess = a } : null,
            };
            var builder = WebApplication.CreateSlimBuilder();
            builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, 0, o =>
            {
                o.Protocols = HttpProtocols.Http2;
                o.UseHttps(cert);
            }));
            builder.Services.AddGrpc();
            builder.Services.AddSingleton(new BlSecurityServer(
                [Item("ap1", EPluginAccess.PluginAccessRead), Item("ap2", null), Item("ap2", EPluginAccess.PluginAccessWrite)], 2));
            await using var server = builder.Build();
            server.MapGrpcService<BlSecurityServer>();
            await server.StartAsync();
            var port = new Uri(server.Urls.First()).Port;

            var settings = new StdInConfiguration
            {
                ["grpc-channel"] = new ValueObject { Key = "grpc-channel", Value = new Channel($"localhost:{port}", new SslCredentials("", "")) },
            };
            var services = new ServiceCollection().AddLogging().AddSingleton<IIxrarenConfiguration>(settings);
            services.ConfigureBlClientServices(new ConfigurationBuilder().Build());
            var security = services.BuildServiceProvider().GetRequiredService<IBlSecurityService>();

            Assert.Equal(EPluginAccess.PluginAccessWrite, await security.GetPermissions("role", "node", "ap2", default));
            Assert.Equal(EPluginAccess.PluginAccessUnspecified, await security.GetPermissions("role", "node", " ", default));
        }
        finally
        {
            store.Remove(trusted);
        }
    }
}
