/*
 * Generates fake PropertyCategory records whose seven schema lists are filled by the matching
 * schema fakers. The default rules set only Id and FriendlyName. Each list is filled only when its
 * named rule set is requested, and the "*" rule set fills all seven. Each list gets between 1 and
 * its count from PropertyCategoryFakerOptions elements. Under "*" the child fakers are asked for
 * their own default and "*" rule sets, so generation reaches the schemas' extended parameters too.
 */
using Bogus;
using ixraren.data.am.module.models;

namespace ixraren.data.am.module.faker;

/// <summary>
/// Property Category Faker options
/// </summary>
/// <param name="DepartmentPropertySchemaCount">Department property count</param>
/// <param name="PersonPropertySchemaCount">Person property count</param>
/// <param name="TimezonePropertySchemaCount">Timezone property count</param>
/// <param name="TimezoneIntervalPropertySchemaCount">Timezone interval property count</param>
/// <param name="TimezoneShiftworkIntervalPropertySchemaCount">Timezone shiftwork interval property count</param>
/// <param name="LevelPropertySchemaCount">Level property count</param>
/// <param name="AccessPointPropertySchemaCount">Access point property count</param>
internal record PropertyCategoryFakerOptions
{
    /// <summary>
    /// Department property count
    /// </summary>
    public int DepartmentPropertySchemaCount { get; init; } = 5;
    /// <summary>
    /// Person property count
    /// </summary>
    public int PersonPropertySchemaCount { get; init; } = 5;
    /// <summary>
    /// Timezone property count
    /// </summary>
    public int TimezonePropertySchemaCount { get; init; } = 5;
    /// <summary>
    /// Timezone interval property count
    /// </summary>
    public int TimezoneIntervalPropertySchemaCount { get; init; } = 5;
    /// <summary>
    /// Timezone shiftwork interval property count
    /// </summary>
    public int TimezoneShiftworkIntervalPropertySchemaCount { get; init; } = 5;
    /// <summary>
    /// Level property count
    /// </summary>
    public int LevelPropertySchemaCount { get; init; } = 5;
    /// <summary>
    /// Access point property count
    /// </summary>
    public int AccessPointPropertySchemaCount { get; init; } = 5;
}
/// <summary>
/// Property Category Faker
/// </summary>
internal class PropertyCategoryFaker : Faker<PropertyCategory>
{
    /// <summary>
    /// The list rules read this field each time an entity is generated, not when they are
    /// registered, so options assigned after this() still take effect.
    /// </summary>
    protected PropertyCategoryFakerOptions Options;
    /// <summary>
    /// Property Category Faker
    /// </summary>
    /// <param name="options">Property Category Faker options</param>
    public PropertyCategoryFaker(PropertyCategoryFakerOptions options) : this()
    {
        Options = options;
    }

    /// <summary>
    /// Property Category Faker
    /// </summary>
    public PropertyCategoryFaker()
    {
        // Every count defaults to 5, so the parameterless path has usable bounds; the options
        // constructor overwrites this field after these rules are registered.
        Options = new PropertyCategoryFakerOptions();
        RuleFor(x => x.Id,
            _ => Guid.Empty);

        RuleFor(x => x.FriendlyName,
            x => x.Lorem.Word());

        // Bogus runs this action at once under the rule set name, so the RuleFor inside is
        // registered only for that rule set; with no child rule set, the schemas get only their
        // default rules.
        RuleSet("PropertyCategory.DepartmentPropertySchemas",
            x => RuleForDepartmentPropertySchemas()
        );

        RuleSet("PropertyCategory.PersonPropertySchemas",
            x => RuleForPersonPropertySchemas()
        );

        RuleSet("PropertyCategory.TimezonePropertySchemas",
            x => RuleForTimezonePropertySchemas()
        );

        RuleSet("PropertyCategory.TimezoneIntervalPropertySchemas",
            x => RuleForTimezoneIntervalPropertySchemas()
        );

        RuleSet("PropertyCategory.TimezoneShiftworkIntervalPropertySchemas",
            x => RuleForTimezoneShiftworkIntervalPropertySchemas()
        );

        RuleSet("PropertyCategory.LevelPropertySchemas",
            x => RuleForLevelPropertySchemas()
        );

        RuleSet("PropertyCategory.AccessPointPropertySchemas",
            x => RuleForAccessPointPropertySchemas()
        );

        // Registers all seven list rules again under "*", so generating with "*" fills every list
        // in one call.
        RuleSet("*",
            x =>
            {
                // Bogus splits this on commas, so each child faker applies its default rules and
                // then its own "*" rule set.
                const string? childRuleSet = "default, *";

                RuleForDepartmentPropertySchemas(childRuleSet);
                RuleForPersonPropertySchemas(childRuleSet);
                RuleForTimezonePropertySchemas(childRuleSet);
                RuleForTimezoneIntervalPropertySchemas(childRuleSet);
                RuleForTimezoneShiftworkIntervalPropertySchemas(childRuleSet);
                RuleForLevelPropertySchemas(childRuleSet);
                RuleForAccessPointPropertySchemas(childRuleSet);
            }
        );
    }

    /// <summary>
    /// Registers the rule for one list in whichever rule set is current. A new child faker is built
    /// for every parent entity, and the list length is drawn inclusively from 1 to the configured
    /// count, for example 1 to 5 by default.
    /// </summary>
    internal void RuleForDepartmentPropertySchemas(string? childRuleSet = null)
    {
        RuleFor(x => x.DepartmentPropertySchemas,
            x => new DepartmentPropertySchemaFaker().Generate(x.Random.Int(1, Options.DepartmentPropertySchemaCount), childRuleSet)
        );
    }

    internal void RuleForPersonPropertySchemas(string? childRuleSet = null)
    {
        RuleFor(x => x.PersonPropertySchemas,
            x => new PersonPropertySchemaFaker().Generate(x.Random.Int(1, Options.PersonPropertySchemaCount), childRuleSet)
        );
    }

    internal void RuleForTimezonePropertySchemas(string? childRuleSet = null)
    {
        RuleFor(x => x.TimezonePropertySchemas,
            x => new TimezonePropertySchemaFaker().Generate(x.Random.Int(1, Options.TimezonePropertySchemaCount), childRuleSet)
        );
    }

    internal void RuleForTimezoneIntervalPropertySchemas(string? childRuleSet = null)
    {
        RuleFor(x => x.TimezoneIntervalPropertySchemas,
            x => new TimezoneIntervalPropertySchemaFaker().Generate(x.Random.Int(1, Options.TimezoneIntervalPropertySchemaCount), childRuleSet)
        );
    }

    internal void RuleForTimezoneShiftworkIntervalPropertySchemas(string? childRuleSet = null)
    {
        RuleFor(x => x.TimezoneShiftworkIntervalPropertySchemas,
            x => new TimezoneShiftworkIntervalPropertySchemaFaker().Generate(x.Random.Int(1, Options.TimezoneShiftworkIntervalPropertySchemaCount), childRuleSet)
        );
    }

    internal void RuleForLevelPropertySchemas(string? childRuleSet = null)
    {
        RuleFor(x => x.LevelPropertySchemas,
            x => new LevelPropertySchemaFaker().Generate(x.Random.Int(1, Options.LevelPropertySchemaCount), childRuleSet)
        );
    }

    /// <summary>
    /// This is the last of the seven helpers; each follows the same pattern and differs only in the
    /// property, the child faker and the count option.
    /// </summary>
    internal void RuleForAccessPointPropertySchemas(string? childRuleSet = null)
    {
        RuleFor(x => x.AccessPointPropertySchemas,
            x => new AccessPointPropertySchemaFaker().Generate(x.Random.Int(1, Options.AccessPointPropertySchemaCount), childRuleSet)
        );
    }
}
