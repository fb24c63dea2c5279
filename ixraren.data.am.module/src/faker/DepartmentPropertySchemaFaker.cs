/*
 * Binds PropertySchemaFaker to DepartmentPropertySchema and overrides the ExtendedParams rule to
 * produce 1 to Options.PropertyCount department properties per schema.
 */
using ixraren.data.am.module.models;
using Bogus;

namespace ixraren.data.am.module.faker;

internal class DepartmentPropertySchemaFaker : PropertySchemaFaker<DepartmentPropertySchema>
{
    internal override void RuleForExtendedParams(string childRuleSet = null!)
    {
        RuleFor(x => x.ExtendedParams, x => new DepartmentPropertyFaker().Generate(x.Random.Int(1, Options.PropertyCount), childRuleSet));            
    }
}
