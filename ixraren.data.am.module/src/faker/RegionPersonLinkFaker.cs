/*
 * Generates RegionPersonLink records with random PersonId and RegionId GUIDs, an empty Id, and an
 * AccessPointId that is a GUID string or null with probability 0.5.
 */
using ixraren.data.am.module.models;
using Bogus;
using System;

namespace ixraren.data.am.module.faker
{
    internal class RegionPersonLinkFaker : Faker<RegionPersonLink>
    {
        public RegionPersonLinkFaker()
        {
            RuleFor(x => x.Id, x => Guid.Empty);
            RuleFor(x => x.PersonId, x => x.Database.Random.Guid());
            RuleFor(x => x.RegionId, x => x.Database.Random.Guid());
            RuleFor(x => x.AccessPointId, x => x.Database.Random.Guid().ToString().OrNull(x, 0.5f));

            // CreatedAt falls within the past year and UpdatedAt within the next year, both
            // relative to the current UTC time.
            RuleFor(x => x.CreatedAt, x => x.Date.Past(1, DateTime.UtcNow));
            RuleFor(x => x.UpdatedAt, x => x.Date.Future(1, DateTime.UtcNow));
        }
    }
}
