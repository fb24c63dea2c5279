/*
 * Seven rule names for person fake data, each in Person.Member form: photo, thumbnail, access
 * levels, identifiers, PIN codes, extended parameters and vehicles.
 */
namespace ixraren.data.am.module.faker;

public static class PersonFakerRules
{
    public const string PHOTO = "Person.Photo";
    public const string THUMBNAIL = "Person.Thumbnail";
    public const string ACCESS_LEVELS = "Person.AccessLevels";
    public const string IDENTIFIERS =  "Person.Identifiers";
    public const string PIN_CODES = "Person.PinCodes";
    public const string EXTENDED_PARAMS = "Person.ExtendedParams";
    public const string VEHICLES = "Person.Vehicles";
}
