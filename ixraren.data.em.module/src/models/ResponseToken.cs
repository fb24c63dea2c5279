/*
 * Reports the page offset and size that were served, plus a Count.
 */
namespace ixraren.data.em.module.models;
#pragma warning disable CA1812, CS8618, CS0168 ,CS8632, CS1591

public record struct ResponseToken(int PageOffset, int PageSize, int Count);
