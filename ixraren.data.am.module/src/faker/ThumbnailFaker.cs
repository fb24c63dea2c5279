/*
 * Generates ThumbnailPhoto objects whose Thumbnail bytes come from the avatar image file, with Id
 * empty and PersonId and PhotoId null.
 */
using Bogus;
using ixraren.data.am.module.models;
using ixraren.data.am.module.faker.data;
using ImageMagick;
using System;

namespace ixraren.data.am.module.faker
{
    internal class ThumbnailFaker : Faker<ThumbnailPhoto>
    {
        public ThumbnailFaker()
        {
            // Runs once per generated object, so each item reloads and resizes the file; the image
            // is disposed after its bytes are copied out.
            CustomInstantiator(x =>
            {
                using var image = new MagickImage(FakerData.AVATAR_PATH);
                // With IgnoreAspectRatio false the image is scaled to fit within 350x350 while
                // keeping its proportions, e.g. 700x1400 becomes 175x350.
                var geometry = new MagickGeometry(350, 350)
                {
                    IgnoreAspectRatio = false
                };

                image.Resize(geometry);

                var data = image.ToByteArray();

                var v = new ThumbnailPhoto()
                {
                    Thumbnail = data
                };

                return v;
            });

            RuleFor(x => x.Id, x => Guid.Empty);
            RuleFor(x => x.PersonId, x => null);
            RuleFor(x => x.PhotoId, x => null);

            RuleFor(x => x.CreatedAt, x => x.Date.Past(1, DateTime.UtcNow));
            RuleFor(x => x.UpdatedAt, x => x.Date.Future(1, DateTime.UtcNow));
        }
    }
}
