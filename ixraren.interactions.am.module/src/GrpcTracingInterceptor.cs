/*
 * Traces gRPC server calls at Trace level: request headers with sensitive values redacted, plus
 * each inbound and outbound message serialized as indented JSON. Unary and server-streaming
 * handlers log the single request before passing the call on. Client-streaming and duplex handlers
 * wrap the request stream in a reader that logs each message as the handler pulls it.
 * Server-streaming and duplex handlers wrap the response stream in a writer that logs each message
 * before sending it. Errors from the rest of the pipeline are logged at Error level, whatever the
 * Trace setting, and rethrown.
 */
using Grpc.Core;
using Grpc.Core.Interceptors;
using Microsoft.Extensions.Logging;
using System.Text.Json;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

public class GrpcTracingInterceptor : Interceptor
{
    /// <summary>
    /// The same logger is handed to the stream wrappers, so their entries share this category and
    /// Trace switch.
    /// </summary>
    private readonly ILogger<GrpcTracingInterceptor> _logger;

    public GrpcTracingInterceptor(ILogger<GrpcTracingInterceptor> logger)
    {
        _logger = logger;
    }

    public override async Task<TResponse> UnaryServerHandler<TRequest, TResponse>(
        TRequest request,
        ServerCallContext context,
        UnaryServerMethod<TRequest, TResponse> continuation)
    {
        // 1. Log Meta (Headers) - Sanitized
        LogHeaders(context);

        // 2. Log Inbound Body
        LogMessage("Inbound Body", context.Method, request);

        try
        {
            // The continuation is the next interceptor or the service method; awaiting it inside
            // the try lets both immediate and asynchronous failures reach the catch.
            var response = await continuation(request, context);

            // 3. Log Outbound Body
            LogMessage("Outbound Body", context.Method, response);

            return response;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "gRPC Unary Error | Method: {Method} failed", context.Method);
            // A bare rethrow keeps the original exception and stack trace, so the status the
            // handler raised still reaches gRPC; the interceptor only observes.
            throw;
        }
    }

    // --- 1. Client Streaming (Client sends many -> Server replies once) ---
    public override async Task<TResponse> ClientStreamingServerHandler<TRequest, TResponse>(
        IAsyncStreamReader<TRequest> requestStream,
        ServerCallContext context,
        ClientStreamingServerMethod<TRequest, TResponse> continuation)
    {
        LogHeaders(context);
        var interceptedStream = new LoggingAsyncStreamReader<TRequest>(requestStream, context.Method, "Inbound Stream Message", _logger);

        try
        {
            // The handler reads through the wrapper, so a request message is logged only when the
            // handler actually pulls it; messages it never reads are never logged.
            var response = await continuation(interceptedStream, context);
            LogMessage("Outbound Body", context.Method, response);
            return response;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "gRPC Client Stream Error | Method: {Method} failed", context.Method);
            throw;
        }
    }

    // --- 2. Server Streaming (Client sends once -> Server replies many) ---
    public override async Task ServerStreamingServerHandler<TRequest, TResponse>(
        TRequest request,
        IServerStreamWriter<TResponse> responseStream,
        ServerCallContext context,
        ServerStreamingServerMethod<TRequest, TResponse> continuation)
    {
        LogHeaders(context);
        LogMessage("Inbound Body", context.Method, request);

        // Wrap the stream to log each outbound item
        var interceptedStream = new LoggingServerStreamWriter<TResponse>(responseStream, context.Method, "Outbound Stream Message", _logger);

        try
        {
            // Writes go through the wrapper inside this await, so an exception from a stream write
            // is also caught and logged here.
            await continuation(request, interceptedStream, context);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "gRPC Server Stream Error | Method: {Method} failed", context.Method);
            throw;
        }
    }

    // --- 3. Duplex Streaming (Bidirectional) ---
    public override async Task DuplexStreamingServerHandler<TRequest, TResponse>(
        IAsyncStreamReader<TRequest> requestStream,
        IServerStreamWriter<TResponse> responseStream,
        ServerCallContext context,
        DuplexStreamingServerMethod<TRequest, TResponse> continuation)
    {
        LogHeaders(context);

        // Reads and writes may interleave in a duplex call, so the two labels let the trace show
        // message order in both directions.
        var interceptedRequest = new LoggingAsyncStreamReader<TRequest>(requestStream, context.Method, "Inbound Duplex Message", _logger);
        var interceptedResponse = new LoggingServerStreamWriter<TResponse>(responseStream, context.Method, "Outbound Duplex Message", _logger);

        try
        {
            await continuation(interceptedRequest, interceptedResponse, context);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "gRPC Duplex Stream Error | Method: {Method} failed", context.Method);
            throw;
        }
    }


    private void LogHeaders(ServerCallContext context)
    {
        // Checking first means the header projection and JSON work cost nothing when Trace is off.
        if (!_logger.IsEnabled(LogLevel.Trace)) return;

        // Keys are lowercased before an exact lookup in SensitiveHeaders, so "Authorization"
        // becomes {"Key":"Authorization","Value":"[REDACTED]"} while a key such as "x-auth-token"
        // is logged as is.
        var sanitized = context.RequestHeaders.Select(h => new
        {
            h.Key,
            Value = SensitiveHeaders.Contains(h.Key.ToLowerInvariant()) ? "[REDACTED]" : h.Value
        });

        _logger.LogTrace(
            "gRPC Meta | Method: {Method} | Headers: {Headers}",
            context.Method,
            JsonSerializer.Serialize(sanitized)
        );
    }

    private void LogMessage<T>(string label, string method, T message)
    {
        if (!_logger.IsEnabled(LogLevel.Trace)) return;

        string jsonBody;
        try
        {
            // A new options object is built on each call, and any serialization failure is caught
            // so tracing never fails the call itself.
            jsonBody = JsonSerializer.Serialize(message, new JsonSerializerOptions { WriteIndented = true });
        }
        catch (Exception ex)
        {
            // The exception message is logged in place of the body, keeping one entry per message.
            jsonBody = $"[Error serializing: {ex.Message}]";
        }

        _logger.LogTrace(
            "gRPC Tracing | {Label} | Method: {Method} | Body: {Body}",
            label, method, jsonBody
        );
    }

    /// <summary>
    /// Entries are lowercase because LogHeaders compares against lowercased keys.
    /// </summary>
    private static readonly string[] SensitiveHeaders = {
    "authorization", "x-api-key", "cookie", "password", "token"
};

    // Wraps IAsyncStreamReader to log every incoming message
    private class LoggingAsyncStreamReader<T> : IAsyncStreamReader<T>
    {
        private readonly IAsyncStreamReader<T> _innerReader;
        private readonly string _method;
        private readonly string _label;
        private readonly ILogger _logger;

        public LoggingAsyncStreamReader(IAsyncStreamReader<T> innerReader, string method, string label, ILogger logger)
        {
            _innerReader = innerReader;
            _method = method;
            _label = label;
            _logger = logger;
        }

        /// <summary>
        /// Current is passed straight through; the wrapper keeps no copy of messages.
        /// </summary>
        public T Current => _innerReader.Current;

        public async Task<bool> MoveNext(CancellationToken cancellationToken)
        {
            // The inner read happens first; only a successful move is logged, so the final false
            // that ends the stream produces no entry.
            var moved = await _innerReader.MoveNext(cancellationToken);
            if (moved && _logger.IsEnabled(LogLevel.Trace))
            {
                var jsonBody = JsonSerializer.Serialize(Current, new JsonSerializerOptions { WriteIndented = true });
                _logger.LogTrace("gRPC Tracing | {Label} | Method: {Method} | Body: {Body}", _label, _method, jsonBody);
            }
            return moved;
        }
    }

    // Wraps IServerStreamWriter to log every outgoing message
    private class LoggingServerStreamWriter<T> : IServerStreamWriter<T>
    {
        private readonly IServerStreamWriter<T> _innerWriter;
        private readonly string _method;
        private readonly string _label;
        private readonly ILogger _logger;

        public LoggingServerStreamWriter(IServerStreamWriter<T> innerWriter, string method, string label, ILogger logger)
        {
            _innerWriter = innerWriter;
            _method = method;
            _label = label;
            _logger = logger;
        }

        /// <summary>
        /// Both accessors forward to the inner writer, so options the handler sets apply to the
        /// real stream.
        /// </summary>
        public WriteOptions WriteOptions { get => _innerWriter.WriteOptions; set => _innerWriter.WriteOptions = value; }

        public async Task WriteAsync(T message)
        {
            if (_logger.IsEnabled(LogLevel.Trace))
            {
                var jsonBody = JsonSerializer.Serialize(message, new JsonSerializerOptions { WriteIndented = true });
                _logger.LogTrace("gRPC Tracing | {Label} | Method: {Method} | Body: {Body}", _label, _method, jsonBody);
            }
            // Logging runs before the write, so a message appears in the trace even if sending it
            // then fails.
            await _innerWriter.WriteAsync(message);
        }
    }
}
