/*
 * Builds Bogus test instances of shift-work intervals, vehicles and their extended properties.
 * Every Id and parent key is set to Guid.Empty, so generated rows must be linked to real parents
 * after generation. Dates come from windows around DateTime.UtcNow. The schema faker fills its
 * ExtendedParams with a random number of property fakes.
 */
using ixraren.data.am.module.models;
using Bogus;
using Bogus.Extensions.UnitedKingdom;

namespace ixraren.data.am.module.faker;

#region " Timezone Shiftwork Interval "

/// <summary>
/// TimezoneShiftworkInterval Entity Fake Data Generator
/// </summary>
internal class TimezoneShiftworkIntervalFaker : Faker<TimezoneShiftworkInterval>
{
    public TimezoneShiftworkIntervalFaker()
    {
        // Guid.Empty leaves the key unset. With a store-generated key, the database assigns it on
        // insert.
        RuleFor(x => x.Id, x => Guid.Empty);
        RuleFor(x => x.Name, x => x.Database.Random.Guid().ToString());
        // PastOffset and FutureOffset each pick a point up to one year from now, in opposite
        // directions, so StartedAt always falls before EndedAt.
        RuleFor(x => x.StartedAt, x => x.Date.PastOffset(1, DateTime.UtcNow));
        RuleFor(x => x.EndedAt, x => x.Date.FutureOffset(1, DateTime.UtcNow));
        // Bogus Int includes both bounds, so Period is between 1 and 7.
        RuleFor(x => x.Period, x => x.Random.Int(1, 7));
        // The parent time profile is not chosen here and must be set by the caller.
        RuleFor(x => x.TimezoneId, x => Guid.Empty);
        RuleFor(x => x.CreatedAt, x => x.Date.Past(1, DateTime.UtcNow));
        // Past and Future lie on opposite sides of now, so UpdatedAt is always later than
        // CreatedAt.
        RuleFor(x => x.UpdatedAt, x => x.Date.Future(1, DateTime.UtcNow));
    }
}

/// <summary>
/// TimezoneShiftworkIntervalProperty Faker
/// </summary>
internal class TimezoneShiftworkIntervalPropertyFaker : PropertyFaker<TimezoneShiftworkIntervalProperty>
{
}

/// <summary>
/// TimezoneShiftworkIntervalPropertySchema Faker
/// </summary>
internal class TimezoneShiftworkIntervalPropertySchemaFaker : PropertySchemaFaker<TimezoneShiftworkIntervalPropertySchema>
{
    internal override void RuleForExtendedParams(string? childRuleSet = null)
    {
        // Generates between 1 and Options.PropertyCount properties, both bounds included. For
        // example, a PropertyCount of 3 gives one, two or three. childRuleSet is passed on to the
        // child faker's Generate, and null means its default rules.
        RuleFor(
            x => x.ExtendedParams, 
            x => new TimezoneShiftworkIntervalPropertyFaker()
                    .Generate(x.Random.Int(1, Options.PropertyCount), childRuleSet));
    }
}

#endregion

#region " Vehicle "

/// <summary>
/// VehicleFaker Entity Fake Data Generator
/// </summary>
internal class VehicleFaker : Faker<Vehicle>
{
    public VehicleFaker()
    {
        RuleFor(x => x.Id, x => Guid.Empty);
        RuleFor(x => x.Name, x => x.Database.Random.Guid().ToString());
        // The plate is built from a registration date between one year ago and one year ahead.
        RuleFor(x => x.LicensePlate, x => x.Vehicle.GbRegistrationPlate(x.Date.Past(), x.Date.Future()));
        RuleFor(x => x.Model, x => x.Vehicle.Model());
        RuleFor(x => x.Vin, x => x.Vehicle.Vin());
        // The owner is left empty and is assigned by whoever stores the vehicle.
        RuleFor(x => x.PersonId, x => Guid.Empty);
        RuleFor(x => x.CreatedAt, x => x.Date.Past(1, DateTime.UtcNow));
        RuleFor(x => x.UpdatedAt, x => x.Date.Future(1, DateTime.UtcNow));
    }
}

#endregion
