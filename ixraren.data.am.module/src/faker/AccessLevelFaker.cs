/*
 * Builds fake AccessLevel records with Bogus: an empty Id, a random GUID string as the name, a
 * past creation time, a future update time and null parameters. Access points are filled only when
 * the rule set "AccessLevel.AccessPoints" or "*" is requested, and "*" also makes AccessPointFaker
 * run its "default, *" rule sets.
 */
using ixraren.data.am.module.models;
using Bogus;

namespace ixraren.data.am.module.faker
{
    internal record AccessLevelFakerOptions
    {
        public int AccessPointCount { get; init; } = 10;

        public int DepartmentCount { get; init; } = 10;

        public int PersonCount { get; init; } = 10;

        public int IdentifierCount { get; init; } = 10;
    }

    internal class AccessLevelFaker : Faker<AccessLevel>
    {
        /// <summary>
        /// The rules read this field when Generate runs, not when they are registered, so the
        /// options constructor can replace it after this() has set the rules.
        /// </summary>
        protected AccessLevelFakerOptions Options = new();

        public AccessLevelFaker(AccessLevelFakerOptions options) : this()
        {
            Options = options;
        }

        public AccessLevelFaker()
        {
            RuleFor(x => x.Id, x => Guid.Empty);
            RuleFor(x => x.Name, x => x.Database.Random.Guid().ToString());

            RuleFor(x => x.CreatedAt, x => x.Date.Past(refDate: DateTime.UtcNow));
            RuleFor(x => x.UpdatedAt, x => x.Date.Future(refDate: DateTime.UtcNow));

            RuleFor(x => x.Parameters, x => null);

            RuleSet("AccessLevel.AccessPoints", x =>
            {
                RuleForAccessPoints();
            });

            RuleSet("*", x =>
            {
                var childRuleSet = "default, *";

                RuleForAccessPoints(childRuleSet);
            });
        }

        internal void RuleForAccessPoints(string? childRuleSet = default)
        {
            RuleFor(x => x.AccessPoints, x => new AccessPointFaker().Generate(x.Random.Int(1, Options.AccessPointCount), childRuleSet));
        }
    }
}
