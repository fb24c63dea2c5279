/*
 * Generates TimezoneInterval records with random time-of-day start and end values and a DailyMask
 * that is fixed per faker instance.
 */
using ixraren.data.am.module.models;
using Bogus;
using System;
using System.Linq;
using System.Text.Json;

namespace ixraren.data.am.module.faker
{
    internal class TimezoneIntervalFaker : Faker<TimezoneInterval>
    {
        public TimezoneIntervalFaker()
        {
            // Computed once in the constructor from Random.Shared rather than the Bogus
            // randomizer, so every interval from this faker instance shares the same mask and
            // Bogus seeding does not fix it.
            int dailyMask = Enumerable.Range(0, 7)
                .Where(x => Random.Shared.Next(2) == 0) // some days will be not working
                .Aggregate(0, (x, y) => x | y);

            RuleFor(x => x.Id, x => Guid.Empty);
            RuleFor(x => x.Name, x => x.Database.Random.Guid().ToString());
            RuleFor(x => x.StartedAt, x => x.Date.Past(1, DateTime.UtcNow).TimeOfDay);
            RuleFor(x => x.EndedAt, x => x.Date.Future(1, DateTime.UtcNow).TimeOfDay);
            RuleFor(x => x.DailyMask, x => dailyMask);

            RuleFor(x => x.CreatedAt, x => x.Date.Past(1, DateTime.UtcNow));
            RuleFor(x => x.UpdatedAt, x => x.Date.Future(1, DateTime.UtcNow));
        }
    }
}
