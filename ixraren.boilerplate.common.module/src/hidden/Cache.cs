/*
 * Wraps an in-memory cache and adds a one-shot hand-off, in which one caller can wait for a key
 * that another caller sets later. Set stores the value and then completes any waiter registered
 * for that key in _requestBuffer. AwaitResult either takes a value that is already cached or
 * registers a waiter, and in both cases it removes the key once the value is consumed; Peek
 * consumes a value in the same way without waiting. The read-through Get overloads call a receiver
 * on a miss and store its result through Set, so they also wake waiters.
 */
using System.Collections.Concurrent;

using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace ixraren.boilerplate.common.module.hidden;

internal class Cache : ICache
{
    private readonly MemoryCacheEntryOptions _option;
    private readonly IMemoryCache _cache;
    private readonly ILogger _logger;

    /// <summary>
    /// Maps a key to the completion source of the caller blocked in AwaitResult; AwaitResult
    /// refuses a second waiter, so there is at most one per key.
    /// </summary>
    private readonly IDictionary<string, TaskCompletionSource<object>> _requestBuffer;

    public Cache(ILogger<Cache> logger, IMemoryCache memoryCache, IOptions<MemoryCacheEntryOptions> options)
    {
        _option = options.Value;
        _cache = memoryCache;
        _logger = logger;
        
        _requestBuffer = new ConcurrentDictionary<string, TaskCompletionSource<object>>();
    }

    public Tin Set<Tin>(string key, Tin data)
    {
        // The value is stored before a pending waiter receives it, so the waiter's removal of the
        // entry comes after the store even when it runs inline.
        var result = _cache.Set(key, data, _option);
        if (_requestBuffer.ContainsKey(key))
        {
            // The waiter receives the value boxed as object, and AwaitResult pattern-matches it
            // back to its own type argument.
            _requestBuffer[key].SetResult(data!);
        }

        // The size is read only when trace logging is on, so statistics are not queried for
        // nothing.
        if (_logger.IsEnabled(LogLevel.Trace))
        {
            var size = GetSize();
            
            _logger.LogTrace("Set cache {key} : Size {size}", key, size);
        }

        return result;
    }

    public Tout? Get<Tout>(string key)
    {
        _logger.LogTrace("Get cache {key}", key);

        return _cache.Get<Tout>(key);
    }

    public Tout Get<Tout>(string key, Func<Tout> receiver)
    {
        _logger.LogTrace("Get cache {key}", key);

        // A cached null counts as a miss, so the receiver runs again and its result overwrites the
        // entry.
        if (_cache.TryGetValue(key, out Tout? res) && res is not null)
        {
            return res!;
        }

        res = receiver();

        Set(key, res);

        return res;
    }

    public async ValueTask<Tout> Get<Tout>(string key, Func<CancellationToken, ValueTask<Tout?>> receiver, CancellationToken token)
    {
        _logger.LogTrace("Get cache {key}", key);

        if (_cache.TryGetValue(key, out Tout? res) && res is not null)
        {
            return res!;
        }
        
        res = await receiver(token);

        Set(key, res);

        return res!;
    }
    
    public void Remove(string key)
    {
        _logger.LogTrace("Remove cache {key}", key);
        
        _cache.Remove(key);
    } 
    
    public Tout? Peek<Tout>(string key)
    {
        _logger.LogTrace("Peek cache {key}", key);

        // Peek reads and removes in one call; an absent key gives default.
        if (_cache.TryGetValue(key, out Tout? res))
        {
            _cache.Remove(key);
            return res;
        }

        return default;
    }
    
    public async ValueTask<Tout?> AwaitResult<Tout>(string key, CancellationToken token)
    {
        _logger.LogTrace("Await result {key}", key);

        if (_cache.TryGetValue(key, out Tout? res))
        {
            _cache.Remove(key);
            
            return res;
        }
        
        // Only one caller may wait on a key at a time.
        if (_requestBuffer.ContainsKey(key))
        {
            throw new InvalidOperationException("Object has already been being awaited");
        }
        
        TaskCompletionSource<object> completionSource = new TaskCompletionSource<object>();
        
        _requestBuffer[key] = completionSource;
        
        try
        { 
            // If the set value is not a Tout, control falls through and res, which is default
            // here, is returned.
            if (await completionSource.Task.WaitAsync(token) is Tout value)
            {
                return value;
            }
        }
        catch (Exception e)
        {
            // Any failure, including cancellation of the token, reaches the caller as an
            // InvalidOperationException that wraps the original.
            throw new InvalidOperationException("", e);
        }
        finally
        {
            // Both the cached value and the registration are dropped, so each value is consumed
            // once and the key can be awaited again.
            _cache.Remove(key);
            _requestBuffer.Remove(key);
        }
   
        return res;
    }
    
    /// <summary>
    /// Returns -1 when the cache provides no statistics.
    /// </summary>
    public long GetSize() => _cache.GetCurrentStatistics()?.CurrentEstimatedSize ?? -1;
}
