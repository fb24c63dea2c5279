/*
 * Like Result, but it adds a ResponseToken that describes the page returned.
 */
namespace ixraren.data.em.module.models;
#pragma warning disable CA1812, CS8618, CS0168 ,CS8632, CS1591

public record struct ListResult<T>(ResultCode Success, T Value, ResponseToken ResponseToken, string Message = "", string ErrorMessage = "");
