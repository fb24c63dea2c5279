/*
 * Builds fake AccessPoint records with an empty Id and AccessLevelId, a fixed TimezoneId constant,
 * a random GUID string as the name, a UnitUid from UidDataSet, and past and future timestamps
 * relative to now.
 */
using ixraren.data.am.module.models;
using Bogus;

namespace ixraren.data.am.module.faker
{
    internal class AccessPointFaker : Faker<AccessPoint>
    {
        public AccessPointFaker()
        {
            RuleFor(x => x.Id, x => Guid.Empty);
            RuleFor(x => x.Name, x => x.Database.Random.Guid().ToString());

            RuleFor(x => x.TimezoneId, x => Guid.Parse("ffffffff-ffff-ffff-ffff-ffffffffffff"));

            RuleFor(x => x.AccessLevelId, x => Guid.Empty);
            RuleFor(x => x.UnitUid, x => x.Uid().RandomUid());

            RuleFor(x => x.CreatedAt, x => x.Date.Past(refDate: DateTime.UtcNow));
            RuleFor(x => x.UpdatedAt, x => x.Date.Future(refDate: DateTime.UtcNow));
        }
    }
}
