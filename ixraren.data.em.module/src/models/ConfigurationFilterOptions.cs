/*
 * Pairs a paging request with a filter, so one value says both what to match and which page.
 */
namespace ixraren.data.em.module.models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

#pragma warning disable CA1812
#pragma warning disable CS8618, CS0168 ,CS8632, CS1591

public readonly record struct ConfigurationFilterOptions(PageToken Token, ConfigurationFilter Filter);
