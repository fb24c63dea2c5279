/*
 * Extends IServiceProvider with a flag reporting whether the context is available.
 */
namespace ixraren.boilerplate.common.module;

public interface IGrpcContext : IServiceProvider
{
    bool Available { get; }
}
