using System.IdentityModel.Tokens.Jwt;
using System.Text;
using Grpc.Core;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace Tests;

/// <summary>What the host hands a program outside development mode: the encrypted-data stdin line, and
/// a JWT with a login, a role id and a role name (none if null), AES-GCM-encrypted with its key in the header that line names.</summary>
public static class AuthToken
{
    public static byte[] NewKey() => Random.Shared.GetItems(Enumerable.Range(0, 256).Select(x => (byte)x).ToArray(), 32);

    public static string Setting(byte[] key) =>
        $"encrypted-data {{\"encryptedMetadataFields\":{{\"originRequestToken\":\"x-origin-token\"}},\"encryption\":{{\"key\":\"{Convert.ToBase64String(key)}\",\"type\":\"aes-gcm\"}}}}";

    public static Metadata Headers(byte[] key, string? role, string login = "user1")
    {
        var payload = new JwtPayload { ["lgn"] = login, ["rls"] = new[] { "role-1" } };
        if (role != null) payload["roles_names"] = new[] { role };
        var jwt = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(new JwtHeader(), payload));
        return new Metadata { { "x-origin-token", Convert.ToBase64String(Encrypt(key, Encoding.UTF8.GetBytes(jwt))) } };
    }

    /// <summary>The layout the programs read: [16-byte GCM tag][16-byte IV][ciphertext].</summary>
    public static byte[] Encrypt(byte[] key, byte[] plain)
    {
        var iv = new byte[16];
        Random.Shared.NextBytes(iv);
        var gcm = new GcmBlockCipher(new AesEngine());
        gcm.Init(true, new AeadParameters(new KeyParameter(key), 128, iv));
        var output = new byte[gcm.GetOutputSize(plain.Length)];
        gcm.DoFinal(output, gcm.ProcessBytes(plain, 0, plain.Length, output, 0));
        return [.. output[plain.Length..], .. iv, .. output[..plain.Length]];
    }
}
