/*
 * Builds random PropertyScheme instances with Bogus, where Type, DefaultValue and Constraint come
 * from one helper object that is created from the faker's hub when the faker is constructed and is
 * then shared by every generated item.
 */
using ixraren.data.am.module.models;
using Bogus;

namespace ixraren.data.am.module.faker;

class PropertySchemeFaker : Faker<PropertyScheme>
{
    public PropertySchemeFaker()
    {
        var propertyScheme = ac.PropertyScheme(FakerHub);
        // The values are cast to ints because EntryType is an int, and any of the seven values,
        // None included, can be picked.
        var entryTypes = Enum.GetValues<PropertyEntryTypes>().Select(x => (int)x).ToArray();
        
        RuleFor(x => x.Id, x => x.Random.Guid());
        RuleFor(x => x.PropertyId, x=> x.Lorem.Word());
        RuleFor(x => x.FriendlyName, x => x.Lorem.Word());
        RuleFor(x => x.Description, x => x.Lorem.Slug(3).OrNull(x, 0.5f));
        RuleFor(x => x.Type, x => propertyScheme.Type); 
        RuleFor(x => x.Readonly, x => x.Random.Bool());
        RuleFor(x => x.Internal, x => x.Random.Bool());
        RuleFor(x => x.DefaultValue, x => propertyScheme.Value());
        RuleFor(x => x.Constraint, x => propertyScheme.Constraint());
        RuleFor(x => x.EntryType, x => x.Random.ArrayElement(entryTypes));
        RuleFor(x => x.PropertyCategoryId, x=> (Guid?)x.Random.Guid());
        // CreatedAt falls in the year before now and UpdatedAt in the year after, so UpdatedAt is
        // always later.
        RuleFor(x => x.CreatedAt, x => x.Date.Past(1, DateTime.UtcNow));
        RuleFor(x => x.UpdatedAt, x => x.Date.Future(1, DateTime.UtcNow));
    }
}
