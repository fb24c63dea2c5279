/*
 * Exposes decryption of text or bytes, a culture, settings looked up by key, and object streaming
 * from an input stream; disposable.
 */
using System.Globalization;

namespace ixraren.boilerplate.common.module;

public interface IIxrarenConfiguration : IDisposable
{
    string Decrypt(string data);
    string Decrypt(byte[] data);
    CultureInfo Culture { get; }

    ISetting? this[string i] { get; }

    IAsyncEnumerable<object> ReadStdIn(Stream stdIn, CancellationToken token);
}
