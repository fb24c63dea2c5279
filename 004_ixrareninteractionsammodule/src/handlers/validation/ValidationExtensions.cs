using FluentValidation;

namespace ixraren.interactions.am.module.handlers.validation;

public static class ValidationExtensions
{
    /// <summary>
    /// Extension helpers over FluentValidation validators for single instances and collections.
    /// </summary>
    public static void ValidateAndThrowRpc<T>(this IValidator<T> validator, T instance)
    {
    }

    public static void ValidateCollection<T>(IEnumerable<T> items, IValidator<T> validator)
    {
    }
}
