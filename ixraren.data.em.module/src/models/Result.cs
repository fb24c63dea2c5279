/*
 * Wraps a value with a ResultCode and two optional messages that are empty by default.
 */
namespace ixraren.data.em.module.models;
#pragma warning disable CA1812, CS8618, CS0168 ,CS8632, CS1591

public record struct Result<T>(ResultCode Success, T Value, string Message = "", string ErrorMessage = ""); 
