/*
 * Builds fake Identifier records with Bogus. A custom instantiator takes type, size and hex code
 * from the Identifier() extension, and the rules then fill the remaining fields. Access levels are
 * added only through the named rule set or "*". The options constructor runs the parameterless one
 * first and replaces Options, which the access-level rule reads at generation time.
 */
using ixraren.data.am.module.models;
using Bogus;

namespace ixraren.data.am.module.faker;

internal record IdentifierFakerOptions
{
    public int AccessLevelCount{ get ; init ; } = 5;
}

internal class IdentifierFaker : Faker<Identifier>
{
    protected IdentifierFakerOptions Options = new();

    public IdentifierFaker(IdentifierFakerOptions options) : this()
    {
        Options = options;
    }

    /// <summary>
    /// Rules are registered here; the options constructor runs this one first.
    /// </summary>
    public IdentifierFaker()
    {
        // Type is stored as the decimal string of the data set's integer type, for example "1".
        CustomInstantiator(x =>
        {
            var identifier = x.Identifier();
            
            return new Identifier
            {
                Code = identifier.Code,
                Type = identifier.Type.ToString(),
                Size = identifier.Size,
            };
        });
        
        RuleFor(x => x.Id,                  x => Guid.Empty);
        RuleFor(x => x.Name,                x => x.Database.Random.Guid().ToString());
        RuleFor(x => x.Blocked,             x => x.Random.Bool());
        RuleFor(x => x.AntiPassBack,        x => x.Random.Bool());
        // OrNull with weight 0.5 makes the value null about half the time; ExpiredTime below works
        // the same way.
        RuleFor(x => x.BeginTime,           x => x.Date.Past(1, DateTime.UtcNow).OrNull(x, 0.5f));
        RuleFor(x => x.ExpiredTime,         x => x.Date.Future(1, DateTime.UtcNow).OrNull(x, 0.5f));
        RuleFor(x => x.InheritAccessLevels, x => false);
        
        // PersonId is null, so generated identifiers belong to no person.
        RuleFor(x => x.PersonId,            x => default(Guid?));
        
        RuleFor(x => x.CreatedAt,           x => x.Date.Past(1, DateTime.UtcNow));
        RuleFor(x => x.UpdatedAt,           x => x.Date.Future(1, DateTime.UtcNow));

        RuleSet("Identifier.AccessLevels", x =>
        {
            RuleForAccessLevels();
        });
        
        RuleSet("*", x =>
        {
            const string childRuleSet = "default, *";
            
            RuleForAccessLevels(childRuleSet);
        });
    }

    internal void RuleForAccessLevels(string childRuleSet = null!)
    {
        RuleFor(x => x.AccessLevels, x => new AccessLevelFaker().Generate(x.Random.Int(1, Options.AccessLevelCount), childRuleSet));
    }
}
