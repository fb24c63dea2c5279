/*
 * Builds fake Region records with Bogus: Id and ParentId are always Guid.Empty, Name is a random
 * GUID string, and Description is a three-word slug or null about half the time.
 */
using ixraren.data.am.module.models;
using Bogus;
using System;

namespace ixraren.data.am.module.faker
{
    internal record RegionFakerOptions
    {
        public int PassagesInCount { get; init; } = 5;
        public int PassagesOutCount { get; init; } = 5;
    }

    internal class RegionFaker : Faker<Region>
    {
        protected RegionFakerOptions Options = new();

        /// <summary>
        /// Chains to the parameterless constructor so all rules are registered first, then replaces
        /// the default options.
        /// </summary>
        public RegionFaker(RegionFakerOptions options) : this()
        {
            Options = options;
        }

        public RegionFaker()
        {
            RuleFor(x => x.Id, x => Guid.Empty);
            RuleFor(x => x.Name, x => x.Database.Random.Guid().ToString());
            RuleFor(x => x.Description, x => x.Lorem.Slug(3).OrNull(x, 0.5f));
            RuleFor(x => x.ParentId, x => Guid.Empty);

            RuleFor(x => x.CreatedAt, x => x.Date.Past(1, DateTime.UtcNow));
            RuleFor(x => x.UpdatedAt, x => x.Date.Future(1, DateTime.UtcNow));
        }
    }
}
