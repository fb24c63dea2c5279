using System.IdentityModel.Tokens.Jwt;
using Grpc.Core;
using Ixraren.Am;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using Xunit;

namespace Tests.Am;

/// <summary>AM without IXRAREN_ENV: callers are authorized from the AES-GCM-encrypted JWT in the header named by encrypted-data.</summary>
public class AmAuthTests
{
    [Fact]
    public async Task ReaderReads_WriterWrites_NoHeaderRefused()
    {
        var key = new byte[32];
        Random.Shared.NextBytes(key);
        var setting = $"encrypted-data {{\"encryptedMetadataFields\":{{\"originRequestToken\":\"x-origin-token\"}},\"encryption\":{{\"key\":\"{Convert.ToBase64String(key)}\",\"type\":\"aes-gcm\"}}}}";
        var am = new AmHost();
        await am.Start(new(), [setting]);
        try
        {
            var departments = new DepartmentManagement.DepartmentManagementClient(am.Host.Channel);
            var create = new CreateDepartmentsRequest { Department = new() { Name = "Auth" } };

            var created = await departments.CreateDepartmentsAsync(create, Headers(key, "Writer"));
            var read = await departments.GetDepartmentsAsync(new() { Id = created.Department.Id }, Headers(key, "Reader"));
            Assert.Equal("Auth", read.Department.Name);

            var e = await Assert.ThrowsAsync<RpcException>(async () => await departments.CreateDepartmentsAsync(create, Headers(key, "Reader")));
            Assert.Equal(StatusCode.PermissionDenied, e.StatusCode);
            e = await Assert.ThrowsAsync<RpcException>(async () => await departments.GetDepartmentsAsync(new() { Id = created.Department.Id }));
            Assert.Equal(StatusCode.PermissionDenied, e.StatusCode);
            // Server info is anonymous.
            Assert.NotEmpty((await new ServerInfoManagement.ServerInfoManagementClient(am.Host.Channel).GetServerInfoAsync(new())).NodeName);
        }
        finally { await am.DisposeAsync(); }
    }

    private static Metadata Headers(byte[] key, string role)
    {
        var payload = new JwtPayload { ["lgn"] = "user1", ["rls"] = new[] { "role-1" }, ["roles_names"] = new[] { role } };
        var jwt = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(new JwtHeader(), payload));
        return new Metadata { { "x-origin-token", Encrypt(key, System.Text.Encoding.UTF8.GetBytes(jwt)) } };
    }

    // Layout the program reads: [16-byte GCM tag][16-byte IV][ciphertext], base64.
    private static string Encrypt(byte[] key, byte[] plain)
    {
        var iv = new byte[16];
        Random.Shared.NextBytes(iv);
        var gcm = new GcmBlockCipher(new AesEngine());
        gcm.Init(true, new AeadParameters(new KeyParameter(key), 128, iv));
        var output = new byte[gcm.GetOutputSize(plain.Length)];
        gcm.DoFinal(output, gcm.ProcessBytes(plain, 0, plain.Length, output, 0));
        return Convert.ToBase64String([.. output[plain.Length..], .. iv, .. output[..plain.Length]]);
    }
}
