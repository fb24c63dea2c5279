/*
 * Generates fake property schema data with Bogus. Each PropertySchemaDataSet picks one of five
 * type names when it is built, and Value then yields a random value of that type, so all values
 * from one instance share a type. Constraint builds either an enumeration or a range constraint
 * from such values and returns it as JSON. The Faker extension gets the instance through
 * ContextHelper.GetOrSet.
 */
using Bogus;
using ixraren.data.am.module.faker.data;
using ixraren.data.am.module.models;
using ixraren.data.am.module.models.json_models;
using Bogus.Premium;
using System.Linq;
using System.Text.Json;

namespace ixraren.data.am.module.faker;

/// <summary>
/// Property schema Faker options
/// </summary>
/// <param name="PropertyCount">Property schema count</param>
internal record PropertySchemaFakerOptions
{
    /// <summary>
    /// Property schema count
    /// </summary>
    public int PropertyCount { get; init; } = 5;
}

/// <summary>
/// Context extensions for <see cref="Faker"/>
/// </summary>
internal static class PropertySchemaFakerExtensions
{
    /// <summary>
    /// <see cref="PropertySchemaDataSet"/>
    /// </summary>
    /// <param name="faker">Faker</param>
    /// <returns><see cref="PropertySchemaDataSet"/></returns>
    public static PropertySchemaDataSet PropertySchema(this Faker faker) => Bogus.Premium.ContextHelper.GetOrSet(faker, () => new PropertySchemaDataSet());
}

/// <summary>
/// Property schema data set
/// </summary>
internal class PropertySchemaDataSet : DataSet
{
    /// <summary>
    /// Property type
    /// </summary>
    public string Type { get; private set; }

    public PropertySchemaDataSet() : base()
    {
        // The type is chosen once per instance from the data set's own Random, and Value and both
        // constraint builders depend on it.
        Type = Random.ArrayElement(PropertyTypes);
    }

    /// <summary>
    /// Constraint
    /// </summary>
    /// <returns></returns>
    public string Constraint()
    {
        // Next(2) returns 0 or 1, so each constraint kind has an even chance; this draw uses
        // System.Random.Shared, not the data set's Random.
        return (System.Random.Shared.Next(2)) switch
        {
            0 => JsonSerializer.Serialize(enumerationConstraint(this)),
            _ => JsonSerializer.Serialize(rangeConstraint(this))
        };
    }

    /// <summary>
    /// Value
    /// </summary>
    public object Value()
    {
        // With Type "bool", for example, this yields true or false; a type outside the five names
        // yields an empty string.
        object value = Type switch
        {
            "string" => Random.String2(1, 255, "abcdefghijklmnopqrstuvwxyz"),
            "int32" => Random.Int(int.MinValue, int.MaxValue),
            "int64" => Random.UInt(0, uint.MaxValue),
            "bool" => Random.Bool(),
            "double" => Random.Double(0, 1),
            _ => ""
        };

        return value;
    }

    private static readonly string[] PropertyTypes = [ "string", "int32", "int64", "bool", "double" ];

    /// <summary>
    /// Builds one to five items, since the Bogus Int bounds are inclusive, and pairs each random
    /// word with a fresh value of the instance's type.
    /// </summary>
    private static EnumerationConstraint enumerationConstraint(PropertySchemaDataSet dataSet)
    {
        return new EnumerationConstraint()
        {
            Default = dataSet.Value(),
            Items = Enumerable
                .Range(0, dataSet.Random.Int(1, 5))
                .Select(x => new EnumerationItem(dataSet.Random.Word(), dataSet.Value()))
                .ToArray()
        };
    }

    private static RangeConstraint rangeConstraint(PropertySchemaDataSet dataSet)
    {
        return new RangeConstraint()
        {
            Default = dataSet.Value(),
            Min = dataSet.Value(),
            Max = dataSet.Value()
        };
    }
}
