/*
 * Maps one row of the configurations table to a class, binding each property to its column by
 * attribute. The class is internal, so code outside this assembly works with ConfigurationOutput,
 * which carries the same nine fields.
 */
namespace ixraren.data.em.module.models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

#pragma warning disable CA1812
#pragma warning disable CS8618, CS0168 ,CS8632, CS1591

[Table("configurations")]
internal class Configuration
{
	[Column("id")]
	public Guid Id { get; set; }

	[Column("serial_id")]
	public int SerialId { get; set; }
	
	[Column("active")]
	public bool Active { get; set; }

	[Column("login")]
	public string Login { get; set; }

	[Column("name")]
	public string Name { get; set; }

	[Column("type")]
	public string Type { get; set; }

	/// <summary>
	/// The text is stored as given, and no parsing or validation happens here.
	/// </summary>
	[Column("data")]
	public string Data { get; set; }
	
	[Column("created_at")]
	public DateTime CreatedAt { get; set; }
	
	[Column("updated_at")]
	public DateTime UpdatedAt { get; set; }
}
