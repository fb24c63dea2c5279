/*
 * Builds random ThumbnailPhoto instances whose Thumbnail is the avatar file, read once at
 * construction; every generated item gets the same byte array, which outlives the disposed
 * MagickImage.
 */
using ixraren.data.am.module.faker.data;
using ixraren.data.am.module.models;
using Bogus;
using ImageMagick;

namespace ixraren.data.am.module.faker;

class ThumbnailPhotoFaker : Faker<ThumbnailPhoto>
{
    public ThumbnailPhotoFaker()
    {
        using var magick = new MagickImage(FakerData.AVATAR_PATH);
        var blob = magick.ToByteArray();

        RuleFor(x => x.Id, x => x.Random.Guid());
        RuleFor(x => x.Thumbnail, x => blob);
        RuleFor(x => x.PersonId, x => (Guid?)x.Random.Guid());
        RuleFor(x => x.PhotoId, x => (Guid?)x.Random.Guid());
        RuleFor(x => x.CreatedAt, x => x.Date.Past(1, DateTime.UtcNow));
        RuleFor(x => x.UpdatedAt, x => x.Date.Future(1, DateTime.UtcNow));
    }
}
