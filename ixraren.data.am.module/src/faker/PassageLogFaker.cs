/*
 * Generates fake passage log entries with random identifiers and past timestamps, leaving Id as
 * Guid.Empty.
 */
using ixraren.data.am.module.models;
using Bogus;

namespace ixraren.data.am.module.faker;

internal class PassageLogFaker : Faker<PassageLog>
{
    public PassageLogFaker()
    {
        RuleFor(x => x.Id, x => Guid.Empty);
        RuleFor(x => x.PersonId, x => x.Random.Guid());
        RuleFor(x => x.RegionPassInId, x => (Guid?)x.Random.Guid());
        RuleFor(x => x.RegionPassOutId, x => (Guid?)x.Random.Guid());
        // OrNull makes about half of the entries get a null access point.
        RuleFor(x => x.AccessPointId, x => x.Random.Guid().ToString().OrNull(x, 0.5f));
        // PassageTime is drawn independently of CreatedAt, so the two times have no set order.
        RuleFor(x => x.PassageTime, x => x.Date.Past(refDate: DateTime.UtcNow));
        RuleFor(x => x.CreatedAt, x => x.Date.Past(refDate: DateTime.UtcNow));
    }
}
