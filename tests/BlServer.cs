using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection;
using Norvivio.Bl.Security;

namespace Tests;

/// <summary>
/// The host's BL security server (stubs/BlSecurityServer.cs) on a free localhost port. The library speaks TLS to
/// the endpoint of the grpc-channel setting: the stand-in serves a self-signed certificate for localhost that this
/// user's .NET Root store trusts until dispose (its subject is its own, not CN=localhost, a name the machine's own store
/// may already hold).
/// </summary>
public sealed class BlServer : IAsyncDisposable
{
    private WebApplication _app = null!;
    private X509Store _store = null!;
    private X509Certificate2 _cert = null!, _trusted = null!;

    public int Port { get; private set; }

    /// <summary>The stdin line that points a program at this server.</summary>
    public string Setting =>
        $"grpc-channel {{\"serverEndpoint\":\"localhost:{Port}\",\"sslCredentials\":{{\"pemRootCerts\":\"\",\"serverNameOverride\":\"\"}}}}";

    public static ObjectPermissionsInfo Item(string accessPoint, EPluginAccess? access) => new()
    {
        AccessPoint = accessPoint,
        PluginPermissions = access is { } a ? new PluginPermissions { PluginAccess = a } : null,
    };

    /// <param name="permissions">Read at every call, so a test may change them between calls.</param>
    public static async Task<BlServer> Start(IReadOnlyList<ObjectPermissionsInfo> permissions, int pageSize)
    {
        using var rsa = RSA.Create(2048);
        var request = new CertificateRequest($"CN=BL stand-in {Guid.NewGuid():N}", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var san = new SubjectAlternativeNameBuilder();
        san.AddDnsName("localhost");
        request.CertificateExtensions.Add(san.Build());
        var cert = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
        var server = new BlServer { _cert = cert, _store = new X509Store(StoreName.Root, StoreLocation.CurrentUser) };
        server._store.Open(OpenFlags.ReadWrite);
        server._trusted = X509CertificateLoader.LoadCertificate(cert.RawData);
        server._store.Add(server._trusted);

        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, 0, o =>
        {
            o.Protocols = HttpProtocols.Http2;
            o.UseHttps(cert);
        }));
        builder.Services.AddGrpc();
        builder.Services.AddSingleton(new BlSecurityServer(permissions, pageSize));
        server._app = builder.Build();
        server._app.MapGrpcService<BlSecurityServer>();
        await server._app.StartAsync();
        server.Port = new Uri(server._app.Urls.First()).Port;
        return server;
    }

    public async ValueTask DisposeAsync()
    {
        await _app.DisposeAsync();
        _store.Remove(_trusted);
        _store.Dispose();
        _trusted.Dispose();
        _cert.Dispose();
    }
}
