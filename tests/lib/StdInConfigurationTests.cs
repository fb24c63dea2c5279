/*
 * Drives StdInConfiguration.ReadStdIn over an in-memory pipe to check how it parses named JSON
 * lines. Lines already waiting are yielded in order, with unknown names as WrongModel. When
 * nothing more arrives, an Eof item is yielded; the test then writes the rest and completes the
 * pipe. The settings read are finally checked through GetPgCreds and Decrypt.
 */
using System.IO.Pipelines;
using System.Text;
using ixraren.boilerplate.common.module.extensions;
using ixraren.boilerplate.common.module.hidden;
using ixraren.boilerplate.common.module.models;
using Xunit;

namespace Tests.Lib;

public class StdInConfigurationTests
{
    [Fact]
    public async Task ReadStdIn_TakesWaitingLinesAtOnce_GivesEofThenSettings_AndDecryptsWithTheKeyRead()
    {
        // Sixteen bytes, the key size AES-128 takes.
        var key = Enumerable.Range(1, 16).Select(x => (byte)x).ToArray();
        // The key is sent as base64 with its '=' padding trimmed (24 characters down to 22), so
        // the parser must accept unpadded base64.
        var lines = "postgres-creds {\"database\":\"db1\",\"host\":\"localhost\",\"password\":\"pw\",\"port\":\"5432\",\"user\":\"u\"}\n" +
                    $"encrypted-data {{\"encryptedMetadataFields\":{{\"originRequestToken\":\"x\"}},\"encryption\":{{\"key\":\"{Convert.ToBase64String(key).TrimEnd('=')}\",\"type\":\"aes\"}}}}\n";
        var pipe = new Pipe();
        // four lines written at once are all taken before the four-second budget runs out
        await pipe.Writer.WriteAsync(Encoding.UTF8.GetBytes("a {}\nb {}\nc {}\n" + lines[..lines.IndexOf('\n')] + "\n"));
        using var cfg = new StdInConfiguration();
        var got = new List<object>();
        await foreach (var item in cfg.ReadStdIn(pipe.Reader.AsStream(), CancellationToken.None))
        {
            got.Add(item);
            if (item is Eof)
            {
                // nothing came within the wait: Eof, then later lines are still read
                await pipe.Writer.WriteAsync(Encoding.UTF8.GetBytes(lines));
                // Completing the writer ends the stream, which lets the await foreach finish.
                await pipe.Writer.CompleteAsync();
            }
        }

        // PgCreds appears twice because the postgres-creds line is sent once before Eof and once
        // after.
        Assert.Equal([typeof(WrongModel), typeof(WrongModel), typeof(WrongModel), typeof(PgCreds), typeof(Eof), typeof(PgCreds), typeof(EncryptionScheme)],
            got.Select(x => x.GetType()));
        Assert.Equal(new PgCreds("db1", "localhost", "pw", "5432", "u"), cfg.GetPgCreds());

        // Decrypt can only return the plaintext if the configuration kept the key from the
        // encrypted-data line.
        var payload = AuthToken.Encrypt(key, Encoding.UTF8.GetBytes("{\"lgn\":\"user\"}"));
        Assert.Equal("{\"lgn\":\"user\"}", cfg.Decrypt(payload));
    }
}
