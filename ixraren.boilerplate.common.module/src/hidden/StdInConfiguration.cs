/*
 * Reads configuration records from a stream, one line at a time, where each line is a name
 * followed by a JSON object. The name picks the model type; the parsed record is stored in
 * InternalConfiguration under that name and also yielded to the caller. An encrypted-data record
 * sets the AES key that Decrypt(byte[]) uses, so it has to be read before decrypting. A read that
 * waits too long yields one Eof marker, but reading goes on until the stream ends.
 */
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Text;
using ixraren.boilerplate.common.module.hidden.types;
using ixraren.boilerplate.common.module.models;
using System.Text.Json;
using System.Text.RegularExpressions;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace ixraren.boilerplate.common.module.hidden;

public class StdInConfiguration: IIxrarenConfiguration, IDisposable
{
    /// <summary>
    /// Holds the settings parsed from input, keyed by record name; the indexer and Culture read
    /// from it.
    /// </summary>
    internal ConcurrentDictionary<string, ISetting> InternalConfiguration { get; } = new();

    /// <summary>
    /// The name is the leading run of non-whitespace and the channel runs greedily from the first {
    /// to the last }. For example, `grpc-channel {"a":1}` gives name "grpc-channel" and channel
    /// `{"a":1}`.
    /// </summary>
    public const string STD_IN_DATA = @"(?<name>\S*)\s*(?<channel>\{.*\})";

    /// <summary>
    /// This key is replaced when an encrypted-data record decodes successfully; Decrypt uses
    /// whatever key is current.
    /// </summary>
    private byte[] _key = new byte[16];

    public ISetting? this[string i]
    {
        get => InternalConfiguration.TryGetValue(i, out var cfg) ? cfg : null;
        // Null assignments are ignored, so an entry cannot be cleared through the indexer.
        set
        {
            if (value is not null)
            {
                InternalConfiguration[i] = value;
            }
        }
    }

    /// <summary>
    /// Takes the culture name from the "culture" setting and falls back to en-us; an unknown name
    /// makes GetCultureInfo throw.
    /// </summary>
    public System.Globalization.CultureInfo Culture => 
        System.Globalization.CultureInfo.GetCultureInfo(this["culture"]?.Value?.ToString() ?? "en-us");

    public void Dispose()
    {
    }

    public string Decrypt(string data)
    {
        throw new Exception();
    }

    public string Decrypt(byte[] encryptedBytes)
    {
        // Expected layout: 16-byte GCM tag (held in `nonce`), 16-byte IV (held in `tag`), then
        // ciphertext; input shorter than 32 bytes throws.
        var nonce = encryptedBytes[..16];
        
        var tag = encryptedBytes[16..32];
        
        var cipherBytes = encryptedBytes[32..];
                
        var keyParam = new KeyParameter(_key);
        
        // The IV goes in as the nonce with a 128-bit MAC size, and the GCM tag is appended after
        // the ciphertext, where the cipher reads it.
        var aeadParams = new AeadParameters(keyParam, 128, tag);
        
        var cipher = new GcmBlockCipher(new AesEngine());
        
        // Passing false selects decryption, and DoFinal then checks the tag and throws if it does
        // not match.
        cipher.Init(false, aeadParams);
                
        var input = new byte[cipherBytes.Length + nonce.Length];
        
        Buffer.BlockCopy(cipherBytes, 0, input, 0, cipherBytes.Length);
        
        Buffer.BlockCopy(nonce, 0, input, cipherBytes.Length, nonce.Length);

        // When decrypting, GetOutputSize leaves out the 16-byte tag, so the buffer is exactly the
        // plaintext length.
        var plainText = new byte[cipher.GetOutputSize(input.Length)];

        var outputLength = cipher.ProcessBytes(input, 0, input.Length, plainText, 0);

        cipher.DoFinal(plainText, outputLength);
        
        return Encoding.UTF8.GetString(plainText);
    }

    public async IAsyncEnumerable<object> ReadStdIn(Stream stdIn, [EnumeratorCancellation] CancellationToken token)
    {
        using var stringReader = new StreamReader(stdIn);

        var waited = new System.Diagnostics.Stopwatch();

        var eof = false;

        // A pending read is kept across loop passes, so a read that outlasts the time budget is
        // still awaited and not started again.
        Task<string?>? readLineTask = null;

        while (true)
        {                
            readLineTask ??= Task.Run(async () => await stringReader.ReadLineAsync(token));

            // Only time spent waiting for a line counts: once four seconds of it have passed in
            // total, Eof is yielded once and later reads wait with no timeout.
            if (!eof && !readLineTask.IsCompleted)
            {
                // The delay is whatever remains of the 4000 ms total. After 2500 ms of earlier
                // waiting, for example, this wait gets 1500 ms.
                var budget = Task.Delay(Math.Max(0, 4000 - (int)waited.ElapsedMilliseconds), token);

                waited.Start();
                eof = await Task.WhenAny(readLineTask, budget) == budget;
                waited.Stop();

                if (eof)
                {
                    await budget; // throws when cancelled
                    yield return new Eof();
                }
            }

            // After Eof has been yielded, this await has no time limit.
            var setting = await readLineTask;
            
            readLineTask = null;

            // A null line means the stream has ended, and enumeration stops.
            if (setting is null)
            {
                break;
            }
            
            var match = Regex.Match(setting, STD_IN_DATA);

            Console.WriteLine($"Read std config: {match.Groups["name"].Value}");

            switch (match.Groups["name"].Value)
            {
                case "encrypted-data":
                {
                    // A JSON literal null falls back to an empty scheme, while malformed JSON
                    // throws out of the enumerator.
                    var encrypted = JsonSerializer.Deserialize<EncryptionScheme>(match.Groups["channel"].Value)
                                    ?? new EncryptionScheme(new EncryptedMetadataFields(""), new Encryption("", "")) ;
                    
                    try
                    { 
                        // Restores Base64 padding. A key of 22 characters gives (4 - 2) % 4 = 2,
                        // so "==" is appended; a key of 24 characters gives 0.
                        var padding = (4 - encrypted.Encryption.Key.Length % 4) % 4;
                        
                        var paddingString = "";
                        
                        for (int j = 0; j < padding; j++)
                        {
                            paddingString += '=';
                        }

                        _key = Convert.FromBase64String(encrypted.Encryption.Key + paddingString);
                    }
                    catch(Exception ex)
                    {
                        // If decoding fails, the previous key stays, and the record is still
                        // stored and yielded.
                        Console.Error.WriteLine($"Failed to read encrypted data {ex}");
                    }

                    InternalConfiguration["encrypted-data"] = new ValueObject
                    {
                        Key = "encrypted-data",
                        SourceType = nameof(EncryptionScheme),
                        Value = encrypted
                    };

                    yield return encrypted;
                    break;
                }
                 case "grpc-channel":
                {
                    // A null result falls back to a channel with empty address and credentials.
                    var channel = JsonSerializer.Deserialize<Channel>(match.Groups["channel"].Value)
                                  ?? new Channel(string.Empty, new SslCredentials(string.Empty, string.Empty));

                    InternalConfiguration["grpc-channel"] = new ValueObject
                    {
                        Key = "grpc-channel",
                        SourceType = nameof(Channel),
                        Value = channel
                    };

                    yield return channel;
                    break;
                }
                case "authorization":
                {
                    var auth = JsonSerializer.Deserialize<Auth>(match.Groups["channel"].Value)
                               ?? new Auth(new ApiKeyAuth(string.Empty, string.Empty));
                    
                    InternalConfiguration["authorization"] = new ValueObject
                    {
                        Key = "authorization",
                        SourceType = nameof(Auth),
                        Value = auth
                    };

                    yield return auth;
                    break;
                }
                case "postgres-creds":
                {
                    // The span overload parses the same text without allocating a substring; a
                    // null result falls back to local default credentials.
                    var creds = JsonSerializer.Deserialize<PgCreds>(match.Groups["channel"].ValueSpan)
                                ?? new PgCreds("postgres", "localhost", "postgres", "20110", "postgres");
                    
                    InternalConfiguration["postgres-creds"] = new ValueObject
                    {
                        Key = "postgres-creds",
                        SourceType = nameof(PgCreds),
                        Value = creds
                    };

                    yield return creds;
                    break;
                }
                // Unknown names, and lines the pattern does not match (where the name is empty),
                // are not stored and produce WrongModel.
                default:
                {
                    Console.Error.WriteLine("WrongModel");

                    yield return new WrongModel();
                    break;
                }
            }
        }
    }
}
