/*
 * Builds fake PinCode records with Bogus, leaving both Id and PersonId as the empty Guid and
 * filling Code with a random hex string.
 */
using Bogus;
using ixraren.data.am.module.models;

namespace ixraren.data.am.module.faker;

/// <summary>
/// Pin Code Faker
/// </summary>
internal class PinCodeFaker : Faker<PinCode>
{
    /// <summary>
    /// Pin Code Faker
    /// </summary>
    public PinCodeFaker()
    {
        RuleFor(x => x.Id,
            _ => Guid.Empty);

        RuleFor(x => x.Name,
            x => x.Database.Random.Guid().ToString());

        // X4 sets only a minimum width, so a random ulong prints as 4 to 16 uppercase hex digits;
        // for example 0x1F prints as 001F.
        RuleFor(x => x.Code,
            x => x.Random.ULong().ToString("X4"));

        RuleFor(x => x.PersonId,
            _ => Guid.Empty);

        RuleFor(x => x.CreatedAt,
            x => x.Date.Past(1, DateTime.UtcNow));

        RuleFor(x => x.UpdatedAt,
            x => x.Date.Future(1, DateTime.UtcNow));
    }
}
