using ixraren.boilerplate.common.module;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Tests.Lib;

public class CacheTests
{
    [Fact]
    public async Task Cache_SetGetPeekAwait()
    {
        var cache = new ServiceCollection().AddIxrarenBoilerPlate(new ConfigurationBuilder().Build())
            .BuildServiceProvider().GetRequiredService<ICache>();

        cache.Set("a", "one");
        Assert.Equal("one", cache.Get<string>("a"));
        Assert.Equal("one", cache.Peek<string>("a"));
        Assert.Null(cache.Peek<string>("a"));
        Assert.Equal("two", cache.Get("b", () => "two"));
        Assert.Equal("two", cache.Get<string>("b", () => "other"));

        // Off xunit's synchronization context, as in the program: the waiter resumes inline in Set
        // and the handed-off value must not stay in the cache.
        await Task.Run(async () =>
        {
            var waiting = cache.AwaitResult<string>("c", default);
            Assert.False(waiting.IsCompleted);
            cache.Set("c", "three");
            Assert.Equal("three", await waiting);
        });
        Assert.Null(cache.Get<string>("c"));
    }
}
