/*
 * Result values: a success flag and code, optionally with a model and messages.
 */
namespace ixraren.interactions.em.module.models;

public record struct Option(bool Success, int ResultCode);

public record struct Option<T>(bool Success, int ResultCode, T? Model = default, string Message = "", string ErrorMessage = "");
