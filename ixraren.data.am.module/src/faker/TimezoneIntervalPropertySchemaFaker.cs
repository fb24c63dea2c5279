/*
 * Generates TimezoneIntervalPropertySchema items through the PropertySchemaFaker base; the
 * override fills ExtendedParams with 1 to Options.PropertyCount TimezoneIntervalProperty items
 * from a fresh child faker, passing childRuleSet through.
 */
using ixraren.data.am.module.models;
using System;
using System.Text.Json.Serialization;

namespace ixraren.data.am.module.faker
{
    internal class TimezoneIntervalPropertySchemaFaker : PropertySchemaFaker<TimezoneIntervalPropertySchema>
    {
        public TimezoneIntervalPropertySchemaFaker() : base()
        {
        }

        ///<inheritdoc/>
        internal override void RuleForExtendedParams(string? childRuleSet = null)
        {
            RuleFor(x => x.ExtendedParams, x => new TimezoneIntervalPropertyFaker()
                .Generate(x.Random.Int(1, Options.PropertyCount), childRuleSet));
        }
    }
}
