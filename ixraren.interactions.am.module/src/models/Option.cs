/*
 * Pairs a success flag and numeric code with an optional model and messages.
 */
namespace ixraren.interactions.am.module.models;

public record struct Option<T>(bool Success, int ResultCode, T? Model = default, string Message = "", string ErrorMessage = "");
