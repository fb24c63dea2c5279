/*
 * Supplies a service-provider context, either directly or through a try-pattern lookup.
 */
using System.Diagnostics.CodeAnalysis;

namespace ixraren.boilerplate.common.module;

public interface IContextProvider<T> where T : IServiceProvider
{
    T GetContext();

    bool TryGetContext(out T context);
}
