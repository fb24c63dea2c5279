/*
 * Holds the criteria for picking configurations, with Id kept as a string rather than the entity's
 * Guid.
 */
namespace ixraren.data.em.module.models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

#pragma warning disable CA1812
#pragma warning disable CS8618, CS0168 ,CS8632, CS1591

public readonly record struct ConfigurationFilter(string Id, string Name, int SerialId, string Type);
