/*
 * Generates fake people. Scalar fields get random values, and many of them are null about half the
 * time. Nested photos, thumbnails and collections are filled only when one of the named rule sets
 * is requested. Each nested value comes from its own faker, and PersonFakerOptions caps each
 * collection's size. The "*" rule set fills every nested member except ExtendedParams and also
 * asks the child fakers for their default and "*" rules.
 */
using ixraren.data.am.module.models;
using Bogus;

namespace ixraren.data.am.module.faker;

/// <summary>
/// These are upper bounds on how many items each generated collection holds, and each one defaults
/// to 10.
/// </summary>
public record PersonFakerOptions
{
    public int AccessLevelCount { get; init; } = 10;
    public int IdentifierCount { get; init; } = 10;
    public int PinCodeCount { get; init; } = 10;
    public int PropertyCount { get; init; } = 10;
    public int VehicleCount { get; init; } = 10;
}

internal class PersonFaker : Faker<models.Person>
{
    /// <summary>
    /// The collection rules read this field when Generate runs, not when the rules are registered.
    /// </summary>
    protected PersonFakerOptions Options = new();

    /// <summary>
    /// Chaining to the parameterless constructor registers every rule before Options is replaced.
    /// Because the rule lambdas read Options lazily, the new limits still apply.
    /// </summary>
    public PersonFaker(PersonFakerOptions options) : this()
    {
        Options = options;
    }

    public PersonFaker()
    {
        RuleFor(x => x.Id, x => Guid.Empty);
        RuleFor(x => x.Name, x => x.Person.FirstName);
        RuleFor(x => x.Surname, x => x.Person.LastName);
        RuleFor(x => x.Patronymic, x => x.Person.UserName);
        RuleFor(x => x.InheritAccessLevels, x => false);
        RuleFor(x => x.Blocked, x => x.Random.Bool());
        // OrNull returns null with probability 0.5, so roughly half the people lack each of these
        // optional values.
        RuleFor(x => x.Type, x => x.Random.Short().OrNull(x, 0.5f));
        RuleFor(x => x.Address, x => x.Address.FullAddress().OrNull(x, 0.5f));
        RuleFor(x => x.AntiPassBack, x => x.Random.Bool());
        RuleFor(x => x.PhoneNumber, x => x.Phone.PhoneNumber().OrNull(x, 0.5f));
        RuleFor(x => x.Email, x => x.Person.Email.OrNull(x, 0.5f));
        RuleFor(x => x.Document, x => x.Lorem.Letter(30).OrNull(x, 0.5f));
        RuleFor(x => x.Comment, x => x.Lorem.Letter(30).OrNull(x, 0.5f));
        RuleFor(x => x.DepartmentId, x => Guid.Empty);
        RuleFor(x => x.BeginTime, x => x.Date.Past(refDate: DateTime.UtcNow).OrNull(x, 0.5f));
        RuleFor(x => x.ExpiredTime, x => x.Date.Future(refDate: DateTime.UtcNow).OrNull(x, 0.5f));
        RuleFor(x => x.CreatedAt, x => x.Date.Past(refDate: DateTime.UtcNow).OrNull(x, 0.5f));
        RuleFor(x => x.UpdatedAt, x => x.Date.Future(refDate: DateTime.UtcNow).OrNull(x, 0.5f));
        RuleFor(x => x.WhoCreated, x => x.Person.FullName.OrNull(x, 0.5f));
        RuleFor(x => x.WhoChanged, x => x.Person.FullName.OrNull(x, 0.5f));
        RuleFor(x => x.ExternalId, x => x.Random.Word().OrNull(x, 0.5f));
        RuleFor(x => x.PersonnelNumber, x => x.Person.Phone.OrNull(x, 0.5f));

        // Each named rule set fills exactly one nested member, and the child faker uses only its
        // default rules because childRuleSet stays null.
        RuleSet("Person.Photo", x => RuleForPhoto());
        RuleSet("Person.Thumbnail", x => RuleForThumbnail());
        RuleSet("Person.AccessLevels", x => RuleForAccessLevels());
        RuleSet("Person.Identifiers", x => RuleForIdentifiers());
        RuleSet("Person.PinCodes", x => RuleForPinCodes());
        RuleSet("Person.ExtendedParams", x => RuleForExtendedParams());
        RuleSet("Person.Vehicles", x => RuleForVehicles());

        RuleSet("*", x =>
        {
            // Bogus reads this as a comma-separated list of rule sets, so the children apply their
            // default rules plus any "*" rules of their own.
            var childRuleSet = "default, *";
            RuleForPhoto(childRuleSet);
            RuleForThumbnail(childRuleSet);
            RuleForAccessLevels(childRuleSet);
            RuleForIdentifiers(childRuleSet);
            RuleForPinCodes(childRuleSet);
            RuleForVehicles(childRuleSet);
        });
    }

    internal void RuleForPhoto(string? childRuleSet = null)
    {
        RuleFor(x => x.Photo, x => new PhotoFaker().Generate(childRuleSet));
    }

    internal void RuleForThumbnail(string? childRuleSet = null)
    {
        RuleFor(x => x.Thumbnail, x => new ThumbnailFaker().Generate(childRuleSet));
    }

    internal void RuleForAccessLevels(string? childRuleSet = null)
    {
        // Picks between 1 and AccessLevelCount items inclusive. With the default options, for
        // example, a person gets 1 to 10 access levels.
        RuleFor(x => x.AccessLevels, x => new AccessLevelFaker().Generate(x.Random.Int(1, Options.AccessLevelCount), childRuleSet));
    }

    internal void RuleForIdentifiers(string? childRuleSet = null)
    {
        RuleFor(x => x.Identifiers, x => new IdentifierFaker().Generate(x.Random.Int(1, Options.IdentifierCount), childRuleSet));
    }

    internal void RuleForPinCodes(string? childRuleSet = null)
    {
        RuleFor(x => x.PinCodes, x => new PinCodeFaker().Generate(x.Random.Int(1, Options.PinCodeCount), childRuleSet));
    }

    internal void RuleForExtendedParams(string? childRuleSet = null)
    {
        // Only the Person.ExtendedParams rule set reaches this rule.
        RuleFor(x => x.ExtendedParams, x => new PersonPropertyFaker().Generate(x.Random.Int(1, Options.PropertyCount), childRuleSet));
    }

    internal void RuleForVehicles(string? childRuleSet = null)
    {
        RuleFor(x => x.Vehicles, x => new VehicleFaker().Generate(x.Random.Int(1, Options.VehicleCount), childRuleSet));
    }
}
