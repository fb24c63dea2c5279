using System.IdentityModel.Tokens.Jwt;
using Grpc.Core;
using Ixraren.Em;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using Xunit;

namespace Tests.Em;

/// <summary>EM without IXRAREN_ENV: callers are authorized from the AES-GCM-encrypted JWT in the header named by encrypted-data.</summary>
public class EmAuthTests
{
    [Fact]
    public async Task EncryptedJwtWithWriterRole_MaySave_WithoutHeaderPermissionDenied()
    {
        var key = new byte[32];
        Random.Shared.NextBytes(key);
        var setting = $"encrypted-data {{\"encryptedMetadataFields\":{{\"originRequestToken\":\"x-origin-token\"}},\"encryption\":{{\"key\":\"{Convert.ToBase64String(key)}\",\"type\":\"aes-gcm\"}}}}";
        await using var host = await EmHost.Start(new(), [setting]);
        var client = new EventManagerConfiguration.EventManagerConfigurationClient(host.Channel);
        var request = new SaveConfigurationRequest { Configuration = new() { Name = "auth", Type = "t", Data = "{}" } };

        var payload = new JwtPayload { ["lgn"] = "user1", ["rls"] = new[] { "role-1" }, ["roles_names"] = new[] { "Writer" } };
        var jwt = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(new JwtHeader(), payload));
        var headers = new Metadata { { "x-origin-token", Encrypt(key, System.Text.Encoding.UTF8.GetBytes(jwt)) } };
        var saved = await client.SaveConfigurationAsync(request, headers);
        Assert.Equal("auth", saved.Configuration.Name);

        var e = await Assert.ThrowsAsync<RpcException>(async () => await client.SaveConfigurationAsync(request));
        Assert.Equal(StatusCode.PermissionDenied, e.StatusCode);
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
        var cipher = output[..plain.Length];
        var tag = output[plain.Length..];
        return Convert.ToBase64String([.. tag, .. iv, .. cipher]);
    }
}
