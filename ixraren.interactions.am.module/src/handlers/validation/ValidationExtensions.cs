/*
 * Checks objects with FluentValidation and turns a failure into a gRPC InvalidArgument error;
 * collections are checked item by item, stopping at the first invalid one.
 */
using FluentValidation;
using Grpc.Core;

namespace ixraren.interactions.am.module.handlers.validation;

public static class ValidationExtensions
{
    /// <summary>
    /// Extension helpers over FluentValidation validators for single instances and collections.
    /// </summary>
    public static void ValidateAndThrowRpc<T>(this IValidator<T> validator, T instance)
    {
        // Null instances pass silently rather than failing validation.
        if (instance is null) return;
        var result = validator.Validate(instance);
        if (!result.IsValid)
        {
            // The status detail is the validation result's text, which carries the failure
            // messages.
            throw new RpcException(new Status(StatusCode.InvalidArgument, result.ToString()));
        }
    }

    public static void ValidateCollection<T>(this IEnumerable<T>? items, IValidator<T> validator)
    {
        // A null collection counts as empty, so it never throws.
        foreach (var item in items ?? [])
        {
            validator.ValidateAndThrowRpc(item);
        }
    }
}
