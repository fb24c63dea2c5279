/*
 * Builds fake Photo records with Bogus: each gets the empty Guid as Id, no PersonId, a random Guid
 * string as Name and the avatar image bytes as Blob.
 */
using ixraren.data.am.module.faker.data;
using Bogus;
using ixraren.data.am.module.models;
using ImageMagick;

namespace ixraren.data.am.module.faker;

/// <summary>
/// Photo Faker
/// </summary>
internal class PhotoFaker : Faker<Photo>
{
    /// <summary>
    /// Photo Faker
    /// </summary>
    public PhotoFaker()
    {
        // The image is read once per faker instance, so every photo it generates shares one byte
        // array.
        using var image = new MagickImage(FakerData.AVATAR_PATH);
        var blob = image.ToByteArray();

        RuleFor(x => x.Id,
            _ => Guid.Empty);

        RuleFor(x => x.Name,
            x => x.Database.Random.Guid().ToString());

        RuleFor(x => x.Blob,
            _ => blob);

        RuleFor(x => x.PersonId,
            _ => default(Guid?));

        RuleFor(x => x.CreatedAt,
            x => x.Date.Past(1, DateTime.UtcNow));

        RuleFor(x => x.UpdatedAt,
            x => x.Date.Future(1, DateTime.UtcNow));
    }
}
