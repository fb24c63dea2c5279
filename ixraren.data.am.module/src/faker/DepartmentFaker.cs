/*
 * Builds fake Department records with Bogus, with rule sets that add generated people, access
 * levels and extended properties. Each list rule builds a new child faker per record and draws the
 * list size from 1 to the matching count in Options. Options is read at generation time, so the
 * options constructor's value wins over the default. Id and DepartmentId stay Guid.Empty.
 */
using ixraren.data.am.module.models;
using Bogus;

namespace ixraren.data.am.module.faker;

/// <summary>
/// Inclusive upper bounds for the sizes of the three generated child lists.
/// </summary>
internal record DepartmentFakerOptions
{
    public int PeopleCount{ get ; init ; } = 10;
    public int AccessLevelCount{ get ; init ; } = 10;
    public int PropertyCount{ get ; init ; } = 10;
}

internal class DepartmentFaker : Faker<Department>
{
    protected DepartmentFakerOptions Options = new();

    public DepartmentFaker(DepartmentFakerOptions options) : this()
    {
        Options = options;
    }

    /// <summary>
    /// Registers the rules; the options constructor runs it first, and the rules read Options when
    /// records are generated.
    /// </summary>
    public DepartmentFaker()
    {
        RuleFor(x => x.Id,           x => Guid.Empty);
        RuleFor(x => x.Name,         x => x.Database.Random.Guid().ToString());
        RuleFor(x => x.DepartmentId, x => Guid.Empty);
        RuleFor(x => x.CreatedAt,    x => x.Date.Past(1, DateTime.UtcNow));
        RuleFor(x => x.UpdatedAt,    x => x.Date.Future(1, DateTime.UtcNow));

        RuleSet("Department.People", x =>
        {
            RuleForPeople();
        });
        
        RuleSet("Department.AccessLevels", x =>
        {
            RuleForAccessLevels();
        });
        
        RuleSet("Department.ExtendedParams", x =>
        {
            RuleForExtendedParams();
        });
        
        // Unlike the named sets, "*" does not register ExtendedParams, so that list is generated
        // only when "Department.ExtendedParams" is chosen.
        RuleSet("*", x =>
        {
            // Children run with their default rules and their own "*" set, so nested lists are
            // filled too.
            const string childRuleSet = "default, *";
            
            RuleForPeople(childRuleSet);
            RuleForAccessLevels(childRuleSet);
        });
    }

    internal void RuleForPeople(string childRuleSet = null!)
    {
        RuleFor(x => x.People, x => new PersonFaker().Generate(x.Random.Int(1, Options.PeopleCount), childRuleSet));            
    }

    internal void RuleForAccessLevels(string childRuleSet = null!)
    {
        RuleFor(x => x.AccessLevels, x => new AccessLevelFaker().Generate(x.Random.Int(1, Options.AccessLevelCount), childRuleSet));            
    }

    internal void RuleForExtendedParams(string childRuleSet = null!)
    {
        RuleFor(x => x.ExtendedParams, x => new DepartmentPropertyFaker().Generate(x.Random.Int(1, Options.PropertyCount), childRuleSet));            
    }
}
