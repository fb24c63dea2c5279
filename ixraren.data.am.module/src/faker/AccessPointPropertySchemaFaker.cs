/*
 * Fills ExtendedParams with 1 to Options.PropertyCount generated AccessPointProperty items and
 * passes the caller's child rule set on to that faker.
 */
using ixraren.data.am.module.models;
using Bogus;

namespace ixraren.data.am.module.faker
{
    internal class AccessPointPropertySchemaFaker : PropertySchemaFaker<AccessPointPropertySchema>
    {
        internal override void RuleForExtendedParams(string? childRuleSet = default)
        {
            RuleFor(x => x.ExtendedParams, x => new AccessPointPropertyFaker().Generate(x.Random.Int(1, Options.PropertyCount), childRuleSet));
        }
    }
}
