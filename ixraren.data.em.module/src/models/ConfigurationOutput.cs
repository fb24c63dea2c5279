/*
 * Public, read-only copy of a configuration row, with two Create overloads that convert between it
 * and the internal entity field by field. Both directions set all nine fields, so a round trip
 * keeps every value.
 */
namespace ixraren.data.em.module.models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

#pragma warning disable CA1812
#pragma warning disable CS8618, CS0168 ,CS8632, CS1591

public readonly record struct ConfigurationOutput(Guid Id, int SerialId, bool Active, string Type, string Name, string Data, string Login, DateTime CreatedAt, DateTime UpdatedAt)
{
    /// <summary>
    /// Any property added to both types must also be copied here, or the new entity will leave it
    /// at its default.
    /// </summary>
    internal static Configuration Create(ConfigurationOutput c)
    {
	    return new Configuration
		    {
		    Id = c.Id, 
		    SerialId = c.SerialId, 
		    Active = c.Active, 
		    Login = c.Login, 
		    Type = c.Type, 
		    CreatedAt = c.CreatedAt, 
		    Name = c.Name,
		    Data = c.Data,
		    UpdatedAt = c.UpdatedAt
	    };
    }
    
    /// <summary>
    /// A null entity is not checked, so it throws on the first property read.
    /// </summary>
    internal static ConfigurationOutput Create(Configuration c)
    {
	    return new ConfigurationOutput
		    {
		    Id = c.Id,
		    SerialId = c.SerialId,
		    Active = c.Active,
		    Login = c.Login,
		    Type = c.Type,
		    CreatedAt = c.CreatedAt,
		    Name = c.Name,
		    Data = c.Data,
		    UpdatedAt = c.UpdatedAt
	    };
    }
};
