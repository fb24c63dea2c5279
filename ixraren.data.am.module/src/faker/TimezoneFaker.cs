/*
 * Generates Timezone records whose scalar fields come from the default rules, while the
 * AccessPoints, WeeklySchedule and ShiftSchedule collections are filled only when a named rule set
 * is requested. Each named set calls a helper that registers its RuleFor inside whichever rule set
 * is being defined at that moment. The "*" set registers all three collections and asks each child
 * faker for its "default, *" sets, so nesting continues downward. Child counts are read from
 * Options at generation time.
 */
using ixraren.data.am.module.models;
using Bogus;
using System;

namespace ixraren.data.am.module.faker
{
    internal record TimezoneFakerOptions
    {
        /// <summary>
        /// Inclusive upper bounds on how many children each collection gets; the lower bound is
        /// always 1.
        /// </summary>
        public int AccessPointCount { get; init; } = 5;
        public int WeeklyScheduleCount { get; init; } = 5;
        public int ShiftworkIntervalCount { get; init; } = 5;
    }

    internal class TimezoneFaker : Faker<Timezone>
    {
        protected TimezoneFakerOptions Options = new();
        
        /// <summary>
        /// Options are assigned after this() registers the rules; this still takes effect because
        /// the rule lambdas read Options only when Generate runs.
        /// </summary>
        public TimezoneFaker(TimezoneFakerOptions options) : this()
        {
            Options = options;
        }

        public TimezoneFaker()
        {
            RuleFor(x => x.Id, x => Guid.Empty);
            RuleFor(x => x.Name, x => x.Database.Random.Guid().ToString());
            RuleFor(x => x.CreatedAt, x => x.Date.Past(1, DateTime.UtcNow));
            RuleFor(x => x.UpdatedAt, x => x.Date.Future(1, DateTime.UtcNow));

            RuleSet("Timezone.AccessPoints", x =>
            {
                RuleForAccessPoints();
            });

            RuleSet("Timezone.WeeklySchedule", x =>
            {
                RuleForWeeklySchedule();
            });

            RuleSet("Timezone.ShiftSchedule", x =>
            {
                RuleForShiftworkIntervals();
            });

            RuleSet("*", x =>
            {
                const string currRuleSet = "default, *";

                RuleForAccessPoints(currRuleSet);
                RuleForWeeklySchedule(currRuleSet);
                RuleForShiftworkIntervals(currRuleSet);
            });
        }

        internal void RuleForAccessPoints(string? childRuleSet = null)
        {
            RuleFor(x => x.AccessPoints, x => new AccessPointFaker()
                .Generate(x.Random.Int(1, Options.AccessPointCount), childRuleSet));
        }

        internal void RuleForWeeklySchedule(string? childRuleSet = null)
        {
            RuleFor(x => x.WeeklySchedule, x => new TimezoneIntervalFaker()
                .Generate(x.Random.Int(1, Options.WeeklyScheduleCount), childRuleSet));
        }

        internal void RuleForShiftworkIntervals(string? childRuleSet = null)
        {
            RuleFor(x => x.ShiftSchedule, x => new TimezoneShiftworkIntervalFaker()
                .Generate(x.Random.Int(1, Options.ShiftworkIntervalCount), childRuleSet));
        }
    }
}
