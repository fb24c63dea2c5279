/*
 * Generates fake EntryProperty subtypes with a random EntryId, a JSON-encoded Value, random flags
 * and timestamps up to a year back and forward.
 */
using Bogus;
using ixraren.data.am.module.models;
using System.Text.Json;

namespace ixraren.data.am.module.faker;

/// <summary>
/// Property Faker
/// </summary>
/// <typeparam name="T">EntryProperty</typeparam>
internal class PropertyFaker<T> : Faker<T> where T : EntryProperty
{
    /// <summary>
    /// Property Faker
    /// </summary>
    public PropertyFaker() : base()
    {
        // The value is drawn once per faker instance from System.Random.Shared rather than the
        // Bogus randomizer, so every entity from one instance shares it and seeding Bogus does not
        // repeat it. Results 1 to 5 map to a string, int, uint, bool or double.
        object value = System.Random.Shared.Next(1, 6) switch
        {
            1 => FakerHub.Random.String2(1, 255, "abcdefghijklmnopqrstuvwxyz"),
            2 => FakerHub.Random.Int(int.MinValue, int.MaxValue),
            3 => FakerHub.Random.UInt(0, uint.MaxValue),
            4 => FakerHub.Random.Bool(),
            5 => FakerHub.Random.Double(0, 1),
            _ => ""
        };

        RuleFor(x => x.EntryId,
            x => x.Database.Random.Guid());

        RuleFor(x => x.Value,
            x => JsonSerializer.Serialize(value));

        RuleFor(x => x.Readonly,
            x => x.Random.Bool());

        RuleFor(x => x.Internal,
            x => x.Random.Bool());

        RuleFor(x => x.Whois,
            x => x.Lorem.Word());

        RuleFor(x => x.CreatedAt,
            x => x.Date.Past(1, DateTime.UtcNow));

        RuleFor(x => x.UpdatedAt,
            x => x.Date.Future(1, DateTime.UtcNow));
    }
}
