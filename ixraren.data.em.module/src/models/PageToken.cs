/*
 * Asks for a page by offset and size, which are 0 and 50 when omitted, but default(PageToken) has
 * size 0.
 */
namespace ixraren.data.em.module.models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

#pragma warning disable CA1812
#pragma warning disable CS8618, CS0168 ,CS8632, CS1591

public readonly record struct PageToken(int PageOffset = 0, int PageSize = 50);
