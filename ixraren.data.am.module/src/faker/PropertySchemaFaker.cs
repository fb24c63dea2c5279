/*
 * Base faker for property schema types that registers the shared schema rules. It leaves the
 * extended parameters to each subclass through RuleForExtendedParams, which it registers under
 * "PropertySchema.ExtendedParams" and under "*" with the child rule sets "default, *".
 */
using ixraren.data.am.module.models;
using Bogus;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ixraren.data.am.module.faker
{
    internal abstract class PropertySchemaFaker<T> : Faker<T> where T : PropertySchema
    {
        /// <summary>
        /// These default options hold until the options constructor replaces them, after every rule
        /// is registered.
        /// </summary>
        protected PropertySchemaFakerOptions Options = new();

        public PropertySchemaFaker()
        {
            // Drawn once per faker instance, so Type is the same for every schema it generates,
            // while Value() and Constraint() are called again for each one.
            var propertyScheme = FakerHub.PropertySchema();

            RuleFor(x => x.Id, x => Guid.Empty);
            RuleFor(x => x.PropertyId, x => x.Database.Random.Guid().ToString());
            RuleFor(x => x.FriendlyName, x => x.Lorem.Word());
            // OrDefault returns the empty string with weight 0.5, so about half the descriptions
            // are empty.
            RuleFor(x => x.Description, x => x.Lorem.Slug(3).OrDefault(x, 0.5f, string.Empty));
            RuleFor(x => x.Type, x => propertyScheme.Type);
            RuleFor(x => x.Readonly, x => x.Random.Bool());
            RuleFor(x => x.Internal, x => x.Random.Bool());
            RuleFor(x => x.DefaultValue, x => JsonSerializer.Serialize(propertyScheme.Value()));
            RuleFor(x => x.Constraint, x => propertyScheme.Constraint());
            RuleFor(x => x.PropertyCategoryId, x => null);

            RuleFor(x => x.CreatedAt, x => x.Date.Past(1, DateTime.UtcNow));
            RuleFor(x => x.UpdatedAt, x => x.Date.Future(1, DateTime.UtcNow));

            RuleSet("PropertySchema.ExtendedParams", x =>
            {
                RuleForExtendedParams();
            });

            RuleSet("*", x =>
            {
                const string currRuleSet = "default, *";

                RuleForExtendedParams(currRuleSet);
            });
        }

        /// <summary>
        /// The rules come from the parameterless constructor, run first; this one stores the options
        /// they read.
        /// </summary>
        public PropertySchemaFaker(PropertySchemaFakerOptions options) : this()
        {
            Options = options;
        }

        internal abstract void RuleForExtendedParams(string? childRuleSet = null);
    }
}
