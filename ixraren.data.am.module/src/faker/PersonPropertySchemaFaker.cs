/*
 * Generates fake person property schemas, filling ExtendedParams with generated person properties.
 */
using ixraren.data.am.module.models;
using Bogus;

namespace ixraren.data.am.module.faker;

internal class PersonPropertySchemaFaker : PropertySchemaFaker<PersonPropertySchema>
{
    internal override void RuleForExtendedParams(string? childRuleSet = null)
    {
        // The count runs from 1 to Options.PropertyCount inclusive.
        RuleFor(x => x.ExtendedParams, x => new PersonPropertyFaker().Generate(x.Random.Int(1, Options.PropertyCount), childRuleSet));
    }
}
