/*
 * Builds fake Biometric records with Bogus: the parameterless constructor registers one rule per
 * property plus two rule sets that add generated access levels. The options constructor runs it
 * first and then replaces Options, which the access-level rule reads only at generation time, so
 * the passed count is the one used. Id and PersonId stay Guid.Empty.
 */
using ixraren.data.am.module.models;
using Bogus;

namespace ixraren.data.am.module.faker;

public record BiometricFakerOptions
{
    public int AccessLevelCount{ get ; init ; } = 10;
}

internal class BiometricFaker : Faker<Biometric>
{
    public BiometricFaker(BiometricFakerOptions options) : this() {
        Options = options;
    }

    protected BiometricFakerOptions Options = new BiometricFakerOptions();
    
    public BiometricFaker() : base()
    {
        RuleFor(x => x.Id,                   x => Guid.Empty);
        RuleFor(x => x.PersonId,             x => Guid.Empty);
        RuleFor(x => x.Name,                 x => Guid.NewGuid().ToString());
        RuleFor(x => x.DriverId,             x => Guid.NewGuid().ToString());
        RuleFor(x => x.Constraint,           x => x.Random.Int(int.MinValue, int.MaxValue));
        RuleFor(x => x.Index,                x => x.UniqueIndex);
        RuleFor(x => x.Blocked,              x => x.Random.Bool());
        RuleFor(x => x.AntiPassBack,         x => x.Random.Bool());
        RuleFor(x => x.BeginTime,            x => x.Date.Past(1, DateTime.UtcNow));
        RuleFor(x => x.InheritAccessLevels,  x => x.Random.Bool());
        RuleFor(x => x.ExpiredTime,          x => x.Date.Future(1, DateTime.UtcNow));
        RuleFor(x => x.CreatedAt,            x => x.Date.Past(1, DateTime.UtcNow));
        RuleFor(x => x.UpdatedAt,            x => x.Date.Future(1, DateTime.UtcNow));
        // Blob length is drawn from 1 to 255, so a blob is never empty.
        RuleFor(x => x.Blob,                 x => x.Random.Bytes(x.Random.Int(1, 255)));
        
        RuleSet("Biometric.AccessLevels", x =>
        {
            RuleForAccessLevels();
        });
        
        RuleSet("*", x =>
        {
            const string childRuleSet = "default, *";
            
            // "default, *" gives each child access level its default rules plus its own "*" set,
            // so nested lists are filled too.
            RuleForAccessLevels(childRuleSet);
        });
    }

    internal void RuleForAccessLevels(string childRuleSet = null!)
    {
        // With the default AccessLevelCount of 10, each record gets 1 to 10 access levels; a null
        // childRuleSet keeps the children on their default rules.
        RuleFor(x => x.AccessLevels, x => new AccessLevelFaker().Generate(x.Random.Int(1, Options.AccessLevelCount), childRuleSet));
    }
}
