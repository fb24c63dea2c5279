/*
 * A single rule name, PropertySchema.ExtendedParams, for property schema fake data.
 */
namespace ixraren.data.am.module.faker;

public static class PropertySchemaFakerRules
{
    public const string EXTENDED_PARAMS = "PropertySchema.ExtendedParams";
}
