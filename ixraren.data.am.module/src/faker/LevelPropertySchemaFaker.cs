/*
 * Generates fake level property schemas, filling ExtendedParams with generated level properties.
 */
using ixraren.data.am.module.models;
using Bogus;

namespace ixraren.data.am.module.faker;

internal class LevelPropertySchemaFaker : PropertySchemaFaker<LevelPropertySchema>
{
    internal override void RuleForExtendedParams(string? childRuleSet = null)
    {
        // The count runs from 1 to Options.PropertyCount inclusive.
        RuleFor(x => x.ExtendedParams, x => new LevelPropertyFaker().Generate(x.Random.Int(1, Options.PropertyCount), childRuleSet));
    }
}
